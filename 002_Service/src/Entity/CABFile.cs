/*
 * Plain data holder for a name, a byte array output and a temporary file path. Each is a get/set
 * property with no checks, and each stays null until set.
 */
using System;

namespace BravoRo.Service.Entity
{
	/// <summary>
	/// Summary description for CABFile.
	/// </summary>
	public class CABFile
	{
		private String name;
		public String Name {
			get{return name;}
			set{name = value;}
		}

		private byte[] byteOutput;
		public byte[] ByteOutput {
			get{return byteOutput;}
			set{byteOutput = value;}
		}

		private String tempFile;
		public String TempFile {
			get{return tempFile;}
			set{tempFile = value;}
		}
	}
}
