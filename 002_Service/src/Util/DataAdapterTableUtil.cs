/*
 * Keeps, per form, a table in form.DataAdapterTable that maps each template adapter to its working
 * clone. getCurrentAdapter clones the template on first use and reuses the clone afterwards,
 * getTemplateAdapter searches the table backward from clone to template, and getAvaliableAdapter
 * returns the clone or falls back to the adapter given.
 */
using System;
using System.Collections;

namespace BravoRo.Service.Util{
	
	internal class DataAdapterTableUtil{
		public static object getCurrentAdapter(BravoRo.Service.Entity.Form form, ICloneable templateAdapter)
		{
			object currentAdapter = form.DataAdapterTable[templateAdapter];
			if(currentAdapter == null)
			{
				currentAdapter = templateAdapter.Clone();
				form.DataAdapterTable.Add(templateAdapter, currentAdapter);
			}
			return currentAdapter;
		}

		public static object getTemplateAdapter(BravoRo.Service.Entity.Form form, ICloneable currentAdapter)
		{
			// A linear scan comparing each value with Equals; the first matching key is returned,
			// or null.
			IDictionaryEnumerator i = form.DataAdapterTable.GetEnumerator();
			while(i.MoveNext())
			{
				object adapter = form.DataAdapterTable[i.Key];
				if (adapter != null&&adapter.Equals(currentAdapter))
				{
					return i.Key;
				}
			}
			return null;
		}
		
		public static object getAvaliableAdapter(BravoRo.Service.Entity.Form form, object adapter)
		{
			object avaliableAdapter = form.DataAdapterTable[adapter];
			if (avaliableAdapter == null)
			{
				return adapter;
			}
			return avaliableAdapter;
		}
	}
}
