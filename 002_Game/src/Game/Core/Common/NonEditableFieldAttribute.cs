/*
 * Marker attribute for inspector fields that carries no data.
 */
namespace Game.Core.Common
{
    public class NonEditableFieldAttribute : UnityEngine.PropertyAttribute
	{
		public NonEditableFieldAttribute() {}
	}
}
