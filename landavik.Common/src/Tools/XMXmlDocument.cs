using System;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace landavik.Common.Tools
{
	/// <summary>
	/// Wrapper Klasse XmlDocument
	/// Definieren der Wurzel
	/// Lesen der Elemente
	/// Lesen als Typisiertes Element
	/// </summary>
	public class XMXmlDocument : XmlDocument
	{
		#region Members

		private readonly string m_sRoot = "";

		#endregion

		#region Methoden

		public XMXmlDocument(string sRoot)
		{
			m_sRoot = sRoot;
		}

		/// <summary>
		/// Laden der Daten aus einer eingebetteten Ressource der Assembly
		/// </summary>
		/// <param name="filename">Teil des Ressourcennamens</param>
		/// <returns>true, wenn Wurzel = m_sRoot</returns>
		public bool LoadFile(Assembly assembly, string filename)
		{
			// The first resource name that contains filename anywhere wins, so a short filename
			// can match an unintended resource.
			var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.IndexOf(filename) >= 0);

			var xtr = new XmlTextReader(assembly.GetManifestResourceStream(resourceName));
			// With no resolver, external DTD or entity references are not fetched while loading.
			xtr.XmlResolver = null;
			Load(xtr);
			xtr.Close();

			// Loading succeeds for any root. The result only reports whether the root name equals
			// the constructor's root.
			return DocumentElement.Name == m_sRoot;
		}

		/// <summary>
		/// Lesen des InnerTextes
		/// </summary>
		public string ReadNodeText(XmlNode node)
		{
			return node.InnerText;
		}

		/// <summary>
		/// Lesen Text
		/// </summary>
		/// <param name="sName">XML.Document</param>
		/// <param name="parent">If != NULL, Parent XmlNode</param>
		public string ReadNodeText(string sName, XmlNode parent = null)
		{
			var sResult = "";

			if (parent == null)
			{
				parent = DocumentElement;
				// Without a parent, sName is made absolute under the root, for example root
				// "Config" and "Server/Port" give "/Config/Server/Port". With a parent it is
				// evaluated relative to that node as given.
				sName = string.Format("/{0}/{1}", m_sRoot, sName);
			}


			var node = parent.SelectSingleNode(sName);
			// A missing node yields an empty string, not null.
			if (node != null)
				sResult = ReadNodeText(node);

			return sResult;
		}

		/// <summary>
		/// Lesen Int32
		/// </summary>
		/// <param name="sName">XML.Document</param>
		/// <param name="parent">If != NULL, Parent XmlNode</param>
		/// <param name="nDefault">Default bei nicht vorhanden</param>
		public int ReadNodeInt(string sName, XmlNode parent = null, int nDefault = 0)
		{
			var nResult = nDefault;

			var sVal = ReadNodeText(sName, parent);
			// Missing or empty text returns nDefault. Any other text must parse as an int or
			// Convert.ToInt32 throws.
			if (sVal != "")
				nResult = Convert.ToInt32(sVal);

			return nResult;
		}

		/// <summary>
		/// Lesen UInt32
		/// </summary>
		/// <param name="sName">XML.Document</param>
		/// <param name="parent">If != NULL, Parent XmlNode</param>
		/// <param name="nDefault">Default bei nicht vorhanden</param>
		public uint ReadNodeUInt(string sName, XmlNode parent = null, uint nDefault = 0)
		{
			uint nResult = nDefault;
			var sVal = ReadNodeText(sName, parent);
			// As above for uint, so negative text throws instead of returning nDefault.
			if (sVal != "")
				nResult = Convert.ToUInt32(sVal);

			return nResult;
		}

		#endregion
	}
}
