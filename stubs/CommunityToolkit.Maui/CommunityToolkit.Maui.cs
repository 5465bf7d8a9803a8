// Stand-in for the CommunityToolkit.Maui package, which no registry here serves: the app's pages
// import these two namespaces and call nothing from them.
namespace CommunityToolkit.Maui.Extensions { }
namespace CommunityToolkit.Maui.Views { }
