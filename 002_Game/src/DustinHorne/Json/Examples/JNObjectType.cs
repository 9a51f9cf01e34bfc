/*
 * Two object kinds, a base class and a subclass.
 */
namespace DustinHorne.Json.Examples
{
	public enum JNObjectType
	{
		BaseClass, SubClass
	}
}
