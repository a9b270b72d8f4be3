/*
 * Loads a data object's content from a test folder named in configuration, as folder\name.xml, and
 * stores it in the form's DataTable under the object's name.
 */
namespace BravoRo.Service.Util {
	using System.IO;
	using System.Xml;
	
	using BravoRo.Service.Entity;
	
	public class TestDataObject {
		public static bool loadTestDataObject(Form form, DataObject dataObject) {
			XmlDocument xmlDoc = findTestDataObjectDoc(dataObject.Name);
			if (xmlDoc != null) {
				HashtableUtil.addSafety(form.DataTable, dataObject.Name, xmlDoc);
				return true;
			}
			
			return false;
		}
		
		public static XmlDocument findTestDataObjectDoc(string name) {
			// When the setting is unset, no file is looked up and null is returned, so
			// loadTestDataObject reports false.
			string folder = ConfigUtil.GetSetting("BravoRo.Service.DataObjectTestFolder");
			if (folder != null) {
				string fileName = folder + "\\" + name + ".xml";
				FileInfo fileInfo = new FileInfo(fileName);
				if (fileInfo.Exists) {
					XmlDocument xmlDoc = new XmlDocument();
					xmlDoc.Load(fileInfo.FullName);
					if (xmlDoc.DocumentElement != null) {
						return(xmlDoc);
					}
				}
			}
			return null;
		}
	}
}
