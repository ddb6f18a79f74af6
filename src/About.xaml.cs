using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Xml;

namespace Pritara.SimpleHostMonitor.Desktop
{
    public partial class About
    {
        #region Constants

        /// <summary>
        /// Public property names read by reflection from the matching Assembly*Attribute, so they
        /// must match those names exactly.
        /// </summary>
        private const string propertyNameTitle = "Title";
        private const string propertyNameDescription = "Description";
        private const string propertyNameProduct = "Product";
        private const string propertyNameCopyright = "Copyright";
        private const string propertyNameCompany = "Company";
        /// <summary>
        /// XPath into the aboutProvider XML data, used whenever the attribute value comes back
        /// empty.
        /// </summary>
        private const string xPathRoot = "ApplicationInfo/";
        private const string xPathTitle = xPathRoot + "Title";
        private const string xPathVersion = xPathRoot + "Version";
        private const string xPathDescription = xPathRoot + "Description";
        private const string xPathProduct = xPathRoot + "Product";
        private const string xPathCopyright = xPathRoot + "Copyright";
        private const string xPathCompany = xPathRoot + "Company";
        private const string xPathLink = xPathRoot + "Link";
        /// <summary>
        /// Selects an attribute, so GetLogicalResourceString returns its Value rather than
        /// InnerText.
        /// </summary>
        private const string xPathLinkUri = xPathRoot + "Link/@Uri";

        #endregion

        /// <summary>
        /// Filled lazily by ResourceXmlDocument and reused on later lookups.
        /// </summary>
        private XmlDocument xmlDoc;

        /// <summary>
        /// .ctor is protected as per Microsoft summarised guidelines.
        /// </summary>
        protected About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner is needed for WindowStartupLocation="CenterOwner" to center the window over
        /// the parent.
        /// </summary>
        public About(Window parent) : this()
        {
            this.Owner = parent;
        }

        #region Event Handlers

        /// <summary>
        /// Handles the RequestNavigate event of the hyperlink control.
        /// 
        /// Starts the specified URI resource.
        /// </summary>
        /// <param name="sender">The target of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Navigation.RequestNavigateEventArgs"/> instance containing the event data.</param>
        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // A null or empty Uri is skipped and the event is left unhandled.
            if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString))
            {
                String hyperlinkUri = e.Uri.AbsoluteUri;
                // Opens the address through the shell, so the default handler for its scheme (such
                // as the browser) is launched.
                Process.Start(new ProcessStartInfo(hyperlinkUri));
                // Marked handled so the Hyperlink does not attempt its own navigation.
                e.Handled = true;
            }            
        }

        #endregion

        #region Properties

        /// <summary>
        /// The application informational title from AssemblyTitleAttribute. If this is not set, then it will default to using the process name.
        /// </summary>
        public string ProductTitle
        {
            get
            {
                // Falls back to the executable name when neither the attribute nor the XML give a
                // title, e.g. a CodeBase ending in "/Monitor.exe" gives "Monitor".
                string productTitle = CalculatePropertyValue<AssemblyTitleAttribute>(propertyNameTitle, xPathTitle);
                
                //Default title to the process name (minus process extension).
                if (string.IsNullOrEmpty(productTitle))
                    productTitle = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                return productTitle;     
            }
        }

        /// <summary>
        /// The application version. Uses the assembly version number or falls back to the logical resource string.
        /// </summary>
        public string Version
        {
            get
            {
                string version = string.Empty;
                // The XML Version is used only when the assembly reports no version.
                Version exeVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (exeVersion != null)
                    version = exeVersion.ToString();
                else
                    version = GetLogicalResourceString(xPathVersion);
                return version;
            }
        }

        /// <summary>
        /// The application description. Defaults to using AssemblyDescriptionAttribute.
        /// </summary>
        public string Description
        {
            get { return CalculatePropertyValue<AssemblyDescriptionAttribute>(propertyNameDescription, xPathDescription); }
        }

        /// <summary>
        /// The application product. Defaults to using AssemblyProductAttribute.
        /// </summary>
        public string Product
        {
            get { return CalculatePropertyValue<AssemblyProductAttribute>(propertyNameProduct, xPathProduct); }
        }

        /// <summary>
        /// The application copyright. Defaults to using AssemblyCopyrightAttribute.
        /// </summary>
        public string Copyright
        {
            get { return CalculatePropertyValue<AssemblyCopyrightAttribute>(propertyNameCopyright, xPathCopyright); }
        }

        /// <summary>
        /// The application company. Defaults to using AssemblyCompanyAttribute.
        /// </summary>
        public string Company
        {
            get { return CalculatePropertyValue<AssemblyCompanyAttribute>(propertyNameCompany, xPathCompany); }
        }

        /// <summary>
        /// The application link text. This is the same as for the other properties, but does not have any attributes to use for calculating the value.
        /// <seealso cref="GetLogicalResourceString"/>
        /// </summary>
        public string LinkText
        {
            get { return GetLogicalResourceString(xPathLink); }
        }

        /// <summary>
        /// The application uri. This is the same as for the other properties, but does not have any attributes to use for calculating the value.
        /// <seealso cref="GetLogicalResourceString"/>
        /// </summary>
        public string LinkUri
        {
            get { return GetLogicalResourceString(xPathLinkUri); }
        }
                
        #endregion

        #region Helper Methods

        /// <summary>
        /// Calculates the property value based on the propertyname string, xpathQuery and the type parameter.
        /// 
        /// Uses Reflection to validate and get the property information and if available gets the (string) property value.
        /// </summary>
        /// <typeparam name="T">The assembly attribute type.</typeparam>
        /// <param name="propertyName">The property name.</param>
        /// <param name="xpathQuery">The xpath query.</param>
        /// <returns>The property value as a string or the xpathQuery evaluated to a string.</returns>
        /// <seealso cref="GetLogicalResourceString"/>
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {
            string propertyValue = string.Empty;
            // Only the first attribute instance found on this assembly is read.
            object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0)
            {
                T attribute = (T) attributes[0];
                // Looked up by name on the attribute's runtime type, e.g. "Title" on
                // AssemblyTitleAttribute.
                PropertyInfo propInfo = attribute.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (propInfo != null)
                    propertyValue = propInfo.GetValue(attributes[0], null) as string;
            }
            // Falls back only on an exact empty string. A null read from the attribute property is
            // returned as null.
            if (propertyValue == string.Empty)
                propertyValue = GetLogicalResourceString(xpathQuery);
            return propertyValue;
        }

        #endregion

        #region XmlLinq

        /// <summary>
        /// ResourceXmlDocument returns the XmlDocument of the "aboutProvider" XmlDataProvider resource.
        /// </summary>
        protected virtual XmlDocument ResourceXmlDocument
        {
            // Cached after the first successful lookup. While the resource cannot be found this
            // returns null, and the next call tries again.
            get
            {
                if (xmlDoc == null)
                {
                    XmlDataProvider myResourceProvider = this.TryFindResource("aboutProvider") as XmlDataProvider;
                    if (myResourceProvider != null)
                        xmlDoc = myResourceProvider.Document;
                }
                return xmlDoc;
            }
        }

        /// <summary>
        /// Getting XmlNode from a string XPath query.       
        /// </summary>
        /// <param name="xpathQuery">The xpath query.</param>
        /// <returns>The <c>XmlNode.Value</c> for a <c>XmlAttribute</c> and <c>XmlNode.InnerText</c> for a <c>XmlElement</c> elements.</returns>
        protected virtual string GetLogicalResourceString(string xpathQuery)
        {
            // Returns an empty string rather than null when the document or node is missing, so
            // bound labels show blank text.
            string returnString = string.Empty;
            XmlDocument xmlDoc = ResourceXmlDocument;
            if (xmlDoc != null)
            {
                XmlNode node = xmlDoc.SelectSingleNode(xpathQuery);
                if (node != null)
                {
                    // An attribute node (e.g. Link/@Uri) yields its Value, and an element yields
                    // InnerText including nested text.
                    if (node is XmlAttribute)
                        returnString = node.Value;
                    else
                        returnString = node.InnerText;
                }
            }
            return returnString;
        }

        #endregion
    }
}
