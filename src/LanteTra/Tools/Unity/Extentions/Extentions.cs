// The namespace LanteTra.Tools.Unity.Extentions holds none of this version's types; a camera file
// (DB/GUI/Cameras/FallowState.cs) still names it in a using directive, so it is declared here.
namespace LanteTra.Tools.Unity.Extentions
{
}
