namespace EPiMVC.WebForms
{
    public static class MvcWebFormExtensionMethods
    {
        #region "Private constant objects"

        // Placeholders for the form's start tag and the mapped hidden fields, and for each control
        private const string FORM_PLACEHOLDER = "MVCWEBFORM";
        private const string MAP_PLACEHOLDER = "MVCMAPVALUES";
        private const string CONTROL_PLACEHOLDER = "MVCWEBCONTROL";
        // Default attributes of the form
        private const string DEFAULT_METHOD = "post";
        private const string DEFAULT_CONTENT_TYPE = "application/x-www-form-urlencoded";

        #endregion

        // Starts the request's web form over a page, installs the stream filter and writes the
        // form, which the returned MvcForm ends with </form> when disposed
        public static System.Web.Mvc.Html.MvcForm WebForm(this System.Web.Mvc.HtmlHelper html)
        {
            var context = System.Web.HttpContext.Current;
            var filter = new _WebFormStreamFilter(new MvcWebForm(new _WebFormPage { EnableEventValidation = false }), context.Response.Filter, html.ViewContext.Writer);
            context.Response.Filter = filter;
            context.Items[typeof(_WebFormStreamFilter)] = filter;
            filter.Form.Method = DEFAULT_METHOD;
            filter.Form.Action = context.Request.RawUrl;
            filter.Form.ContentType = DEFAULT_CONTENT_TYPE;
            filter.Insert(FORM_PLACEHOLDER);
            filter.Insert(MAP_PLACEHOLDER);

            return new System.Web.Mvc.Html.MvcForm(html.ViewContext);
        }

        // The page of the form's controls
        private class _WebFormPage : System.Web.UI.Page
        {
            // Lets the controls render, as they stand inside the form
            public override void VerifyRenderingInServerForm(System.Web.UI.Control control)
            {
            }
        }

        // The response's stream filter: holds the body until the response ends, then puts the
        // form's tag, its controls and the appended text in place of their placeholders
        internal class _WebFormStreamFilter : System.IO.MemoryStream
        {
            #region "Private objects & properties"

            // _Form holds the request's MvcWebForm
            private MvcWebForm _Form;
            // _Output holds the stream the body goes on to
            private System.IO.Stream _Output;
            // _Writer holds the view's writer, where placeholders are written
            private System.IO.TextWriter _Writer;
            // _Parts holds what each placeholder becomes
            private System.Collections.Generic.Dictionary<string, string> _Parts = new System.Collections.Generic.Dictionary<string, string>();

            #endregion

            // Constructor
            internal _WebFormStreamFilter(MvcWebForm form, System.IO.Stream output, System.IO.TextWriter writer)
            {
                this.Form = form;
                this._Output = output;
                this._Writer = writer;
            }

            // The current request's stream filter, or null where the request has none
            internal static _WebFormStreamFilter Filter { get { return (_WebFormStreamFilter)System.Web.HttpContext.Current.Items[typeof(_WebFormStreamFilter)]; } }

            // The request's MvcWebForm
            internal MvcWebForm Form { get { return _Form; } private set { _Form = value; } }

            // Writes the named placeholder at the current spot of the view's output
            internal void Insert(string name)
            {
                AppendTo(name, string.Empty);
                _Writer.Write(name);
            }

            // Adds text to what the named placeholder becomes
            internal void AppendTo(string name, string text)
            {
                string part;
                _Parts.TryGetValue(name, out part);
                _Parts[name] = part + text;
            }

            // Fills the placeholders, then writes the body on
            public override void Close()
            {
                var tag = new System.Web.Mvc.TagBuilder("form");
                tag.MergeAttributes(Form.Attributes);
                AppendTo(FORM_PLACEHOLDER, tag.ToString(System.Web.Mvc.TagRenderMode.StartTag));
                for (int index = 0; index < Form._Controls.Count; index++)
                {
                    var userControl = Form._Controls[index] as System.Web.UI.UserControl;
                    if (userControl != null)
                    {
                        userControl.InitializeAsUserControl(Form.Page);
                    }
                    var rendered = new System.IO.StringWriter();
                    Form._Controls[index].RenderControl(new System.Web.UI.HtmlTextWriter(rendered));
                    AppendTo(CONTROL_PLACEHOLDER + index, rendered.ToString());
                }

                // Longer names first, so that MVCWEBCONTROL1 is not taken for the start of MVCWEBCONTROL10
                var names = new System.Collections.Generic.List<string>(_Parts.Keys);
                names.Sort((first, second) => second.Length - first.Length);
                var encoding = Form.Context.Response.ContentEncoding;
                byte[] body = encoding.GetBytes(System.Text.RegularExpressions.Regex.Replace(encoding.GetString(ToArray()), string.Join("|", names), match => _Parts[match.Value]));
                _Output.Write(body, 0, body.Length);
                _Output.Close();
                base.Close();
            }
        }
    }
}
