/*
 * Shading modes None, Simple and Real; the Serializable attribute lets values pass through binary
 * serialization.
 */
using System;

namespace TorriRa.BusinessLayer.Report
{
    [Serializable()]
    public enum Shading { None, Simple, Real }
}
