/*
 * Unpacks a cabinet into TargetPath by letting the Windows setup API walk it and call back once
 * per notification. iterate hands onFileCallback to SetupIterateCabinet, and for each file the
 * callback writes the full target path into the native structure so the API extracts the file
 * there. Exceptions cannot cross the native frame, so the callback parks them in callbackError and
 * iterate rethrows them after the call returns.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace BravoRo.Service.Util
{
	/// <summary>
	/// Extracts every file of a cabinet (XSN) into TargetPath with SetupIterateCabinet of setupapi.dll (Windows only).
	/// </summary>
	internal class SetupAPIExtractor
	{
		private const uint SPFILENOTIFY_FILEINCABINET = 0x00000011;
		private const uint SPFILENOTIFY_FILEEXTRACTED = 0x00000013;
		private const uint NO_ERROR = 0;
		private const int MAX_PATH = 260;

		private delegate uint PSP_FILE_CALLBACK(IntPtr context, uint notification, IntPtr param1, IntPtr param2);

		[DllImport("setupapi.dll", EntryPoint = "SetupIterateCabinetW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool SetupIterateCabinet(string cabinetFile, uint reserved, PSP_FILE_CALLBACK msgHandler, IntPtr context);

		private string cabPath;
		private string targetPath;
		private SetupIterateCabinetAction action;
		private Exception callbackError;

		public string CabPath
		{
			get { return cabPath; }
			set { cabPath = value; }
		}

		public string TargetPath
		{
			get { return targetPath; }
			set { targetPath = value; }
		}

		public void Extract()
		{
			iterate(SetupIterateCabinetAction.Extract);
		}

		private void iterate(SetupIterateCabinetAction cabinetAction)
		{
			action = cabinetAction;
			callbackError = null;
			// The delegate is kept in a local so GC.KeepAlive can hold it reachable until the
			// native call ends; if it were collected while the API still calls it, the process
			// would fail.
			PSP_FILE_CALLBACK callback = new PSP_FILE_CALLBACK(onFileCallback);
			bool done = SetupIterateCabinet(cabPath, 0, callback, IntPtr.Zero);
			// Read right after the call, before other interop can overwrite the last error.
			int lastError = Marshal.GetLastWin32Error();
			GC.KeepAlive(callback);

			// A callback exception is reported first, because the abort it caused also makes the
			// native call fail, with a less specific error.
			if (callbackError != null)
			{
				throw new ObtaLioException("Cannot extract " + cabPath + ": " + callbackError.Message, "SAE01");
			}
			if (!done)
			{
				throw new ObtaLioException("Cannot extract " + cabPath + ": " + new Win32Exception(lastError).Message, "SAE02");
			}
		}

		private uint onFileCallback(IntPtr context, uint notification, IntPtr param1, IntPtr param2)
		{
			if (notification == SPFILENOTIFY_FILEINCABINET)
			{
				if (action != SetupIterateCabinetAction.Extract)
				{
					return (uint)FILEOP.FILEOP_SKIP;
				}
				try
				{
					// param1: FILE_IN_CABINET_INFO { PCWSTR NameInCabinet; DWORD FileSize; DWORD Win32Error;
					//   WORD DosDate; WORD DosTime; WORD DosAttribs; WCHAR FullTargetName[MAX_PATH]; }
					string nameInCabinet = Marshal.PtrToStringUni(Marshal.ReadIntPtr(param1));
					string fullTargetName = Path.Combine(targetPath, nameInCabinet);
					string rootPath = Path.GetFullPath(targetPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
					// Rejects names whose full path leaves the target folder, such as names with
					// .. segments. The separator appended to rootPath stops a sibling folder like
					// target2 from matching target.
					if (!Path.GetFullPath(fullTargetName).StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
					{
						throw new InvalidDataException("File name outside target folder: " + nameInCabinet);
					}
					// FullTargetName is a MAX_PATH buffer that must also hold the null. A
					// 259-character path plus its terminator fills all 260 slots; a 260-character
					// path would overrun it.
					if (fullTargetName.Length >= MAX_PATH)
					{
						throw new PathTooLongException(fullTargetName);
					}
					Directory.CreateDirectory(Path.GetDirectoryName(fullTargetName));

					char[] chars = (fullTargetName + "\0").ToCharArray();
					// Skips the pointer, FileSize, Win32Error and three WORDs; in a 64-bit process
					// that is 8 + 4 + 4 + 2 + 2 + 2 = 22 bytes.
					IntPtr fullTargetNamePtr = new IntPtr(param1.ToInt64() + IntPtr.Size + 4 + 4 + 2 + 2 + 2);
					Marshal.Copy(chars, 0, fullTargetNamePtr, chars.Length);
					return (uint)FILEOP.FILEOP_DOIT;
				}
				catch (Exception e)
				{
					callbackError = e;
					return (uint)FILEOP.FILEOP_ABORT;
				}
			}
			// Returns the Win32Error field, which lies past two pointers, unchanged: zero lets
			// iteration continue, and any other code ends it with that error.
			if (notification == SPFILENOTIFY_FILEEXTRACTED)
			{
				// param1: FILEPATHS { PCWSTR Target; PCWSTR Source; UINT Win32Error; DWORD Flags; }
				return (uint)Marshal.ReadInt32(param1, 2 * IntPtr.Size);
			}
			// SPFILENOTIFY_CABINETINFO, SPFILENOTIFY_NEEDNEWCABINET: a single cabinet, nothing to do
			return NO_ERROR;
		}
	}
}
