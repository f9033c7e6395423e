/*
 * The default styles of the library's custom controls (Aside, NavBox, NavItem, PinControl) are in
 * Themes/Generic.xaml of this assembly; there are no theme-specific dictionaries.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
