using System;

namespace ZALLETIA.Products.Platform.Configuration
{
	/// <summary>
	/// A class to manage saving and retieving strings to/from an xml document. This is useful for work with generic controls that need to save custom settings but can't easilly be persisted to the application/user.exe.config file.
	/// </summary>
	public class cConfigManager
	{
		System.Xml.XmlDocument xmlDoc;
		string xmlFileName;
		bool newfile;

		/// <summary>
		/// Constructor for parameters
		/// </summary>
		/// <param name="xmlFile">The name of the xml file.</param>
		[ObsoleteAttribute("This class should not be used in future code. Consider using reflection or custom serializing classes", false)]
		public cConfigManager(string xmlFile)
		{
			xmlFileName = xmlFileRename(xmlFile);
			InitializeXmlFile(xmlFileName);
		}

		/// <summary>
		/// Intialsies the object and creates a new XmlFile 
		/// </summary>
		/// <param name="xmlFile">The name of the xml file.</param>
		/// <param name="rootName">The name of the root element used for a new file.</param>
		[ObsoleteAttribute("This class should not be used in future code. Consider using reflection or custom serializing classes", false)]
		public cConfigManager(string xmlFile, string rootName)
		{
			try
			{
				xmlFileName = xmlFileRename(xmlFile);
				InitializeXmlFile(xmlFileName);

				if (newfile)
				{
					// create empty file
					System.Xml.XmlDeclaration xmlDecl = null;
					xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
					System.Xml.XmlElement RootNode = xmlDoc.CreateElement(rootName);
					xmlDoc.InsertBefore(xmlDecl, xmlDoc.DocumentElement);
					xmlDoc.AppendChild(RootNode);
					newfile = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets the speciifed filename to an appropriate xml name.
		/// </summary>
		/// <param name="xmlFileName">The file name to convert.</param>
		/// <returns>The file name ending in .xml.</returns>
		private string xmlFileRename(string xmlFileName)
		{
			string restMeth = "";

			try
			{
				if (xmlFileName.Length > 4)
				{
					if (xmlFileName.Substring(xmlFileName.Length - 4, 4).ToLower() == ".xml")
					{
						restMeth = xmlFileName;
					}
					else
					{
						restMeth = xmlFileName + ".xml";
					}
				}
				else
				{
					restMeth = xmlFileName + ".xml";
				}
				return restMeth;
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Instantiates the internal objects
		/// </summary>
		/// <param name="xmlFileName">The xml file to load.</param>
		private void InitializeXmlFile(string xmlFileName)
		{
			try
			{
				xmlDoc = new System.Xml.XmlDocument();
				xmlDoc.XmlResolver = null;
				if (System.IO.File.Exists(xmlFileName))
				{
					xmlDoc.Load(xmlFileName);
					newfile = false;
				}
				else
				{
					newfile = true;
				}
			}
			catch
			{
				xmlDoc = null;
			}
		}

		/// <summary>
		/// Retrieve an xml string from the config manager that was created using ConfigurationsManager.AddSingleElement()
		/// </summary>
		/// <param name="rootName">The name of the root element.</param>
		/// <param name="nodeName">The name of the node.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <returns>The inner xml of the matching node, or an empty string.</returns>
		/// <example>
		/// string myNodeValue = ConfigurationsManager.GetXMLString("Settings", "Name", "Name1");
		/// Gets an xml string like <code><Settings><Name Id="Name1">Some custom setting</Name></Settings><code>
		/// </example>
		public string GetXMLString(string rootName, string nodeName, string idValue)
		{
			string xpathQuery = "//";
			string result;
			try
			{
				xpathQuery += rootName;
				if (idValue != "")
				{
					xpathQuery += "[@Id= '" + idValue + "']//";
				}
				else
				{
					xpathQuery += "//";
				}
				xpathQuery += nodeName;

				System.Xml.XmlNode outerXml = this.xmlDoc.SelectSingleNode(xpathQuery);
				result = string.Empty;
				if (outerXml != null)
				{
					result = outerXml.InnerXml.ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				string err = ex.Message;
				return "";
			}
		}

		/// <summary>
		/// Retrieves a NodeXmlList for the given nodeName and given idValue
		/// </summary>
		/// <param name="nodename">The name of the nodes.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <returns>The matching nodes, or null on failure.</returns>
		public System.Xml.XmlNodeList GetXMLList(string nodename, string idValue)
		{
			try
			{
				string xpathQuery = "//" + nodename;
				if (idValue != "")
				{
					xpathQuery = xpathQuery + "[@Id= '" + idValue + "']";
				}
				System.Xml.XmlNodeList retrievedXmlNode = this.xmlDoc.SelectNodes(xpathQuery);
				return retrievedXmlNode;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Create a new xml element to the manager, if the root element does not exist, it will automatically create the element, if it does already exist, it will
		/// add to whatever is already there (providing you have the same rootNodeName
		/// </summary>
		/// <param name="rootName">The name of the root element.</param>
		/// <param name="nodeName">The name of the node.</param>
		/// <param name="elementtext">The text of the node.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <returns>True if the element was added and saved.</returns>
		/// <example>
		/// ConfigurationsManager.AddXmlElement("Station", "ID", "station 001");
		/// Creates an xml structure:
		/// <code><Station><ID>Station 001</ID></Station><code>
		/// </example>
		public bool AddSingleElement(string rootName, string nodeName, string elementtext, string idValue)
		{
			try
			{
				System.Xml.XmlElement RootNode = xmlDoc.CreateElement(rootName);
				this.xmlDoc.DocumentElement.PrependChild(RootNode);

				string InitnodeText = "<" + nodeName + "></" + nodeName + ">";
				if (idValue != "")
				{
					System.Xml.XmlAttribute IdValue = this.xmlDoc.CreateAttribute("Id");
					IdValue.Value = idValue;
					RootNode.Attributes.Append(IdValue);
				}
				RootNode.InnerXml = InitnodeText;

				System.Xml.XmlText t = xmlDoc.CreateTextNode(elementtext);

				// add the text to the inner <nodeName> node
				RootNode.FirstChild.AppendChild(t);

				//This is just to add <nodeName> to new line, not a must
				RootNode.AppendChild(xmlDoc.CreateWhitespace("\r\n"));

				xmlDoc.DocumentElement.AppendChild(RootNode);

				xmlDoc.Save(xmlFileName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Takes a collection of elements/elementvalues (nodes/noteValues) contained within a comma deliminated string
		/// and concatinates them into an xml tree inside a given rootname node with an optional ID Tag
		/// </summary>
		/// <param name="rootname">The name of the group element.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <param name="elementName">Comma separated element names.</param>
		/// <param name="elementtext">Comma separated element values.</param>
		/// <returns>True if the group was added and saved.</returns>
		public bool AddXmlElementGroup(string rootname, string idValue, string elementName, string elementtext)
		{
			try
			{
				int i = 0;
				string xmlResult = "";

				System.Array arrElementnames;
				System.Array arrElementvalues;
				arrElementnames = elementName.Split(new char[] { ',' });
				arrElementvalues = elementtext.Split(new char[] { ',' });

				System.Xml.XmlElement groupNode = this.xmlDoc.CreateElement("", rootname, "");
				if (idValue != "")
				{
					System.Xml.XmlAttribute IdAttribute = xmlDoc.CreateAttribute("Id");
					IdAttribute.Value = idValue;
					groupNode.Attributes.Append(IdAttribute);
				}

				i = 0;
				while (i <= arrElementnames.GetUpperBound(0))
				{
					xmlResult = xmlResult + "<" + arrElementnames.GetValue(i).ToString() + ">" + arrElementvalues.GetValue(i).ToString() + "</" +
						arrElementnames.GetValue(i).ToString() + ">";
					i++;
				}
				groupNode.InnerXml = xmlResult;

				if (this.newfile == true)
				{
					this.xmlDoc.AppendChild(groupNode);
					this.newfile = false;
				}
				else
				{
					this.xmlDoc.DocumentElement.AppendChild(groupNode);
				}
				xmlDoc.Save(xmlFileName);
				return true;
			}
			catch (Exception ex)
			{
				string err = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Checks to if an elementTag exists,  optionally you may specify an idValue to check if it exists only with that ID tag
		/// </summary>
		/// <param name="rootName">The name of the root element.</param>
		/// <param name="elementName">The name of the element.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <returns>True if the element exists.</returns>
		public bool ElementExists(string rootName, string elementName, string idValue)
		{
			try
			{
				string xpathQuery = "//" + rootName;
				if (idValue != "")
				{
					xpathQuery = xpathQuery + "[@Id= '" + idValue + "']//" + elementName;
				}
				else
				{
					xpathQuery = xpathQuery + "//" + elementName;
				}

				if (this.xmlDoc.SelectSingleNode(xpathQuery) != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Checks to if an element given it's tag name and value
		/// </summary>
		/// <param name="rootName">The name of the root element.</param>
		/// <param name="elementName">The name of the element.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <param name="elementText">The text to look for.</param>
		/// <returns>True if a matching element has the given text.</returns>
		public bool ElementTextExists(string rootName, string elementName, string idValue, string elementText)
		{
			try
			{
				string xpathQuery = "//" + rootName;
				if (idValue != "")
				{
					xpathQuery = xpathQuery + "[@Id= '" + idValue + "']//" + elementName;
					if (this.xmlDoc.SelectSingleNode(xpathQuery).InnerXml.ToString() == elementText)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					xpathQuery = xpathQuery + "//" + elementName;
					System.Xml.XmlNodeList retrievedXmlNode = this.xmlDoc.SelectNodes(xpathQuery);

					for (int i = 0; i < retrievedXmlNode.Count; i++)
					{
						if (retrievedXmlNode[i].InnerXml.ToString() == elementText)
						{
							return true;
						}
					}
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Delete node from xml file
		/// </summary>
		/// <param name="elementname">The name of the element.</param>
		/// <param name="nodename">The name of the node.</param>
		/// <param name="subelemvalue">The sub element value.</param>
		/// <returns>True if the node was removed and saved.</returns>
		public bool DeleteNode(string elementname, string nodename, string subelemvalue)
		{
			try
			{
				System.Xml.XmlNode node = null;

				node = xmlDoc.SelectSingleNode("descendant::" + nodename + "[" + elementname + "='" + subelemvalue + "']");
				node.ParentNode.RemoveChild(node);
				this.xmlDoc.Save(xmlFileName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Deletes nodes based on elementname and node. Passing "*" as the Node name deletes all the nodes of the element passed as the elementName.
		/// </summary>
		/// <param name="elementname">The name of the element.</param>
		/// <param name="nodename">The name of the child node, or "*".</param>
		/// <returns>True if the nodes were removed and saved.</returns>
		public bool DeleteAllSpecificNodes(string elementname, string nodename)
		{
			try
			{
				System.Xml.XmlNodeList node = xmlDoc.SelectNodes("//" + elementname);
				foreach (System.Xml.XmlNode childnode in node)
				{
					if (nodename == "*")
					{
						childnode.RemoveAll();
					}
					else
					{
						childnode.RemoveChild(childnode.SelectSingleNode(nodename));
					}
				}
				this.xmlDoc.Save(xmlFileName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Removes the element and also removes all the child nodes underneath the element.
		/// </summary>
		/// <param name="elementName">The name of the element.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		/// <returns>True if the element was removed and saved.</returns>
		public bool DeleteParentandChildren(string elementName, string idValue)
		{
			try
			{
				string xpath1 = "//";
				if (idValue != "")
				{
					xpath1 = xpath1 + elementName + "[@Id= '" + idValue + "']";
				}
				else
				{
					xpath1 = xpath1 + elementName;
				}
				System.Xml.XmlNodeList node = xmlDoc.SelectNodes(xpath1);
				node[0].RemoveAll();
				node[0].ParentNode.RemoveChild(node[0]);
				this.xmlDoc.Save(xmlFileName);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Updates/Overwrites a node with the supplied text,  optionally a Id attr can be specified
		/// </summary>
		/// <param name="rootName">The name of the root element.</param>
		/// <param name="nodeName">The name of the node.</param>
		/// <param name="elementtext">The new inner xml of the node.</param>
		/// <param name="idValue">The optional Id attribute value.</param>
		public bool UpdateNodeText(string rootName, string nodeName, string elementtext, string idValue)
		{
			try
			{
				string xpath1 = "//";
				if (idValue != "")
				{
					xpath1 = xpath1 + rootName + "[@Id= '" + idValue + "']//";
				}
				xpath1 = xpath1 + nodeName;
				System.Xml.XmlNode outerXml = xmlDoc.SelectSingleNode(xpath1);
				outerXml.InnerXml = elementtext;
				this.xmlDoc.Save(xmlFileName);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
