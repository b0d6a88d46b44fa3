/*
 * Five value types: Boolean, DateTime, Integer, Float and String.
 */
using System;

namespace TorriRa.BusinessLayer.Report
{
    public enum DataType
    {
        Boolean, DateTime, Integer, Float, String
    }
}
