/*
 * Maps config error codes to messages: code 1 wraps the asset error text in args[0], and other
 * codes give an empty message.
 */
namespace Game.Core.Conf
{
using ExceptionBase = Common.ExceptionBase;

public sealed class ConfigException : ExceptionBase
{
	public ConfigException(int no, params object[] args)
		: base(no, args)
	{
	}
	protected override string ToMessage(int no, params object[] args)
	{
		switch (no) {
		case 1:
			return string.Format("Internal asset error: {0}", args[0]);
		}
		return string.Empty;
	}
}
}
