/*
 * Attribute holding one action name, stored as given, null included.
 */
using System;

namespace EPiMVC.Routing
{
    public class DefaultActionAttribute : Attribute
    {
        public DefaultActionAttribute(string actionName)
        {
            this.ActionName = actionName;
        }

        /// <summary>
        /// Public setter also allows setting it as a named attribute argument.
        /// </summary>
        public string ActionName { get; set; }
    }
}
