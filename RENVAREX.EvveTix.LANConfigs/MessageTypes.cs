/*
 * Four message kinds; with no explicit values, DATA through SUCCESS are 0 to 3.
 */
namespace RENVAREX.EvveTix.LANConfigs
{
	public enum MessageTypes
	{
		DATA,
		INFO,
		ERROR,
		SUCCESS
	}
}
