using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using Android.OS;

//
// Информация об общей сборке предоставляется с помощью следующего
// набора атрибутов. Измените значения этих атрибутов для изменения информации,
// связанной со сборкой.
[assembly: AssemblyTitle ("Frontend.Thin")]
[assembly: AssemblyDescription ("")]
[assembly: AssemblyConfiguration ("")]
[assembly: AssemblyCompany ("Sample Vendor")]
[assembly: AssemblyProduct ("")]
[assembly: AssemblyCopyright ("")]
[assembly: AssemblyTrademark ("brand.example")]
[assembly: AssemblyCulture ("")]
[assembly: AssemblyVersion ("72.0.0.0")]
[assembly: AssemblyFileVersion ("1.0.0.0")]
