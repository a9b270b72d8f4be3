/*
 * Plain holder for an export's URL, path, file name and folder name, each with a get/set property
 * and no checks.
 */
namespace BravoRo.Service.Util {
	public class Export {
		private string url;
		private string path;
		private string fileName;
		private string folderName;
		
		public string Url {
			get {
				return url;
			}
			set {
				url = value;
			}
		}
		public string Path {
			get {
				return path;
			}
			set {
				path = value;
			}
		}
		public string FileName {
			get {
				return fileName;
			}
			set {
				fileName = value;
			}
		}
		public string FolderName {
			get {
				return folderName;
			}
			set {
				folderName = value;
			}
		}
		
		public Export() {
		}
	}
}
