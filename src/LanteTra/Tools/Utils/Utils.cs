// The namespace LanteTra.Tools.Utils holds none of this version's types; two camera files
// (DB/GUI/Cameras/CarFallow.cs, FallowState.cs) still name it in a using directive, so it is
// declared here.
namespace LanteTra.Tools.Utils
{
}
