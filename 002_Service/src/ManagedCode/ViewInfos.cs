/*
 * Wraps every View of a manifest in a ViewInfo, in ViewList order, and exposes them through the
 * InfoPath SemiTrust ViewInfos interface. Views can be looked up by position or by name, and View1
 * to View10 are fixed-name lookups.
 */
using System;
using System.Collections;

using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	public class ViewInfos : ViewInfosCollection, Microsoft.Office.Interop.InfoPath.SemiTrust.ViewInfos
	{
		public ViewInfos(Manifest manifest)
		{
			viewInfoList = new ArrayList();
			foreach(BravoRo.Service.Entity.View view in manifest.ViewList)
			{
				ViewInfo viewInfo = new ViewInfo(manifest, view);
				viewInfoList.Add(viewInfo);
			}
		}
		private ArrayList viewInfoList;
		public System.Collections.IEnumerator GetEnumerator()
		{
			 return viewInfoList.GetEnumerator();
		}
		public int Count
		{
			get
			{
				return viewInfoList.Count;
			}
		}
		/// <summary>
		/// Returns null when no view is named View1; the same holds for View2 to View10.
		/// </summary>
		public ViewInfoObject View1
		{
			get
			{
				return this["View1"];
			}
		}
		public ViewInfoObject View2
		{
			get
			{
				return this["View2"];
			}
		}
		public ViewInfoObject View3
		{
			get
			{
				return this["View3"];
			}
		}
		public ViewInfoObject View4
		{
			get
			{
				return this["View4"];
			}
		}
		public ViewInfoObject View5
		{
			get
			{
				return this["View5"];
			}
		}
		public ViewInfoObject View6
		{
			get
			{
				return this["View6"];
			}
		}
		public ViewInfoObject View7
		{
			get
			{
				return this["View7"];
			}
		}
		public ViewInfoObject View8
		{
			get
			{
				return this["View8"];
			}
		}
		public ViewInfoObject View9
		{
			get
			{
				return this["View9"];
			}
		}
		public ViewInfoObject View10
		{
			get
			{
				return this["View10"];
			}
		}
		/// <summary>
		/// An int selects by zero-based position, and an out-of-range int throws. Any other key is
		/// matched against each ViewInfo's Name with Equals, returning the first match or null. The
		/// position path casts the stored ViewInfo to ViewInfoObject.
		/// </summary>
		public ViewInfoObject this[object varIndex]
		{
			get
			{
				if(varIndex is int)
				{
					return (ViewInfoObject)viewInfoList[(int)varIndex];
				}
				else
				{
					foreach(ViewInfo viewInfo in viewInfoList)
					{
						if(viewInfo.Name.Equals(varIndex))
						{
							return viewInfo;
						}
					}
					return null;
				}
			}
		}
	}
}
