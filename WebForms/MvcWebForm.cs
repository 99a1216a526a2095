/*
 * Builds a form for MVC views that is backed by a WebForms page, keeping the form tag's attributes
 * in a dictionary and working through the shared stream filter on MvcWebFormExtensionMethods. Each
 * control to render is given a numbered placeholder name in the filter and is stored in _Controls
 * at the matching index. Map turns an object's readable properties into hidden input markup under
 * the MVCMAPVALUES name. Current hands back the form that filter holds, so instance members are
 * reached after a form has been set on it.
 */
namespace EPiMVC.WebForms
{
    public class MvcWebForm
    {
        #region "Private constant objects"

        // Markup for HTML
        private const string HIDDEN_FIELD = "<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />";
        // Exception messages
        private const string EXCEPTION_COULD_NOT_MAP_VALUES = "Exception while using MvcWebForm.Map() - Unable to map values correctly.";
        private const string EXCEPTION_MUST_USE_WEBFORM_FIRST = "There is no instance of a MvcWebForm yet. Did you call HtmlHelper.WebForm() yet?";

        #endregion

        #region "Private objects & properties"

        // _Page holds the underlying WebForm page
        private System.Web.UI.Page _Page;
        // _Context holds the currently accessed HttpContext
        private System.Web.HttpContext _Context;
        // _Attributes holds the rendered <form> tag's attributes
        private System.Collections.Generic.Dictionary<string, object> _Attributes;

        // _Controls holds the list of currently rendered Controls
        internal System.Collections.Generic.List<System.Web.UI.Control> _Controls = new System.Collections.Generic.List<System.Web.UI.Control>();

        #endregion

        // Constructor
        internal MvcWebForm(System.Web.UI.Page page)
        {
            this.Page = page;
            // The context is captured once, when the form is built, and kept for the form's
            // lifetime.
            this.Context = System.Web.HttpContext.Current;
            this.Attributes = new System.Collections.Generic.Dictionary<string, object>();
        }

        public static MvcWebForm Current
        {
            get
            {
                // Fails when either the filter or its form is missing; the message names
                // HtmlHelper.WebForm() as the call that should come first.
                if (MvcWebFormExtensionMethods._WebFormStreamFilter.Filter == null || MvcWebFormExtensionMethods._WebFormStreamFilter.Filter.Form == null)
                {
                    throw new System.InvalidOperationException(EXCEPTION_MUST_USE_WEBFORM_FIRST);
                }
                else
                {
                    return MvcWebFormExtensionMethods._WebFormStreamFilter.Filter.Form;
                }
            }
        }

        // Public properties
        public System.Web.UI.Page Page { get { return _Page; } private set { _Page = value; } }
        public System.Web.HttpContext Context { get { return _Context; } private set { _Context = value; } }

        // Attributes to run with form tag
        public System.Collections.Generic.Dictionary<string, object> Attributes { get { return _Attributes; } private set { _Attributes = value; } }
        /// <summary>
        /// Yields empty when the value is not set, null or not a string.
        /// </summary>
        public string Method { get { object value; this.Attributes.TryGetValue("method", out value); return value as string ?? string.Empty; } set { this.Attributes["method"] = value; } }
        public string Action { get { object value; this.Attributes.TryGetValue("action", out value); return value as string ?? string.Empty; } set { this.Attributes["action"] = value; } }
        /// <summary>
        /// Kept under the HTML attribute name "enctype", not "contenttype".
        /// </summary>
        public string ContentType { get { object value; this.Attributes.TryGetValue("enctype", out value); return value as string ?? string.Empty; } set { this.Attributes["enctype"] = value; } }

        // Render a control inside the form
        public System.Web.UI.Control RenderControl(string path)
        {
            // The cast throws if the virtual path builds to something other than a UserControl.
            var renderControl = (System.Web.UI.UserControl)System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath(path, typeof(System.Web.UI.UserControl));
            RenderControl(renderControl);

            return renderControl;
        }

        public System.Web.UI.Control RenderControl(string path, System.Action<System.Web.UI.UserControl> setup)
        {
            var renderControl = (System.Web.UI.UserControl)System.Web.Compilation.BuildManager.CreateInstanceFromVirtualPath(path, typeof(System.Web.UI.UserControl));
            // Setup runs before the control is queued, so if it throws, no placeholder or list
            // entry is added.
            setup.Invoke(renderControl);

            RenderControl(renderControl);

            return renderControl;
        }

        public T RenderControl<T>(T control) where T : System.Web.UI.Control
        {
            // Insert runs before Add, so the index in the name equals the control's position in
            // _Controls: the first control gets MVCWEBCONTROL0, the second MVCWEBCONTROL1.
            MvcWebFormExtensionMethods._WebFormStreamFilter.Filter.Insert("MVCWEBCONTROL" + _Controls.Count);
            _Controls.Add(control);

            return control;
        }


        public T RenderControl<T>(System.Func<T> build) where T : System.Web.UI.Control
        {
            // The factory is called at once rather than deferred, and its result is queued like
            // any other control.
            var result = build.Invoke();
            RenderControl(result);

            return result;
        }

        public static void Map(System.Func<object> assign)
        {
            object result;
            try
            {
                result = assign.Invoke();
            }
            catch (System.Exception ex)
            {
                // Any failure inside the delegate is rethrown as an ArgumentException with the
                // original as its inner exception.
                throw new System.ArgumentException(EXCEPTION_COULD_NOT_MAP_VALUES, ex);
            }

            string propValue;
            object propRawValue;
            // GetProperties with no arguments covers public properties only.
            foreach (var prop in result.GetType().GetProperties())
            {
                if (!prop.CanRead)
                {
                    continue;
                }
                // Reset each pass so a null property yields an empty value instead of the previous
                // property's text.
                propValue = string.Empty;
                propRawValue = prop.GetValue(result, null);
                if (propRawValue != null)
                {
                    propValue = propRawValue.ToString();
                }
                // Name and value are HTML-encoded and each field ends with a newline; for new { Id
                // = 5, Name = (string)null } this appends a field named Id with value 5 and one
                // named Name with an empty value.
                MvcWebFormExtensionMethods._WebFormStreamFilter.Filter.AppendTo("MVCMAPVALUES", string.Format(HIDDEN_FIELD + System.Environment.NewLine, System.Web.HttpContext.Current.Server.HtmlEncode(prop.Name), System.Web.HttpContext.Current.Server.HtmlEncode(propValue)));
            }
        }
    }
}
