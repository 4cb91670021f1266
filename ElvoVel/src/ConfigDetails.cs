/*
 * Holds a header and a body byte array for configuration.
 */
namespace ElvoVel
{
	internal class ConfigDetails
	{
		internal byte[] BodyConfig;

		internal byte[] HeaderConfig;
	}
}
