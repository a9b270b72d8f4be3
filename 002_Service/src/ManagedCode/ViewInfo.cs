/*
 * Wraps one view of a form manifest as an InfoPath semi-trust ViewInfo, reporting its name and
 * whether it is the manifest's default view.
 */
using System;
using Microsoft.Office.Interop.InfoPath.SemiTrust;

using BravoRo.Service.Entity;

namespace BravoRo.Service.ManagedCode
{
	public class ViewInfo : ViewInfoObject, Microsoft.Office.Interop.InfoPath.SemiTrust.ViewInfo
	{
		private Manifest manifest;
		private Entity.View view;

		public ViewInfo( Manifest mani, Entity.View vw )
		{
			manifest = mani;
			view = vw;
		}

		public String Name
		{
			get
			{
				return view.Name;
			}
		}

		public bool IsDefault
		{
			get
			{
				// The result depends on how View.Equals compares the default view with this one.
				if( manifest.DefaultView.Equals( view ) )
				{
                    return true;
				}
				else
				{
					return false;
				}
			}
			set
			{
			}
		}
	}
}
