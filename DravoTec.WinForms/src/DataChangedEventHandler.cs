/*
 * Signature of DataChanged handlers; list providers raise it when their list changes.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);
}
