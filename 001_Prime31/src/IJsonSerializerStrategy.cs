/*
 * Hook for converting a non-primitive object into an output value, reporting success.
 */
namespace Prime31
{
	public interface IJsonSerializerStrategy
	{
		bool serializeNonPrimitiveObject( object input, out object output );
	}
}
