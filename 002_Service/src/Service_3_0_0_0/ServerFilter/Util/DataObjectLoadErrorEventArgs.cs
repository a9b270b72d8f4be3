/*
 * Delegate type for handlers given a form, one of its data objects and an exception.
 */
using System;
using BravoRo.Service.Entity;

namespace BravoRo.Service
{

	public delegate void DataObjectLoadErrorEventHandler(Form form, DataObject dataObject, Exception exception);

}
