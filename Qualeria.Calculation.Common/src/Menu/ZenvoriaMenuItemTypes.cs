using System;
using System.ComponentModel;

namespace Qualeria.Calculation.Common.Menu;

[Flags]
public enum ZenvoriaMenuItemTypes
{
    [Description("Alle")]
    All = -1,

    [Description("Ikke tildelt")]
    IsUnassigned = 0,

    /// <summary>
    /// No menu level: the same value as IsUnassigned
    /// </summary>
    None = IsUnassigned,

    /// <summary>
    /// The menu item of the unassigned edges: the same value as IsUnassigned
    /// </summary>
    Unassigned = IsUnassigned,

    [Description("Bygningsdel")]
    BuildingPart = 1,

    [Description("Kapittel")]
    Chapter = 2,

    [Description("Etasje")]
    Floor = 4,

    [Description("Sted")]
    Place = 8,

    [Description("Prosess")]
    Process = 16,

    [Description("Egendefinert")]
    Custom = 32,

    [Description("Egendefinert 2")]
    Custom2 = 64,

    [Description("Egendefinert 3")]
    Custom3 = 128,

    [Description("Egendefinert 4")]
    Custom4 = 256,

    [Description("Egendefinert 5")]
    Custom5 = 512,

    [Description("Egendefinert 6")]
    Custom6 = 1024,

    [Description("Hovedgruppe")]
    MainGroup = 2048,

    [Description("Element")]
    Element = 4096,

    [Description("Generell")]
    Generic = 8192,
}
