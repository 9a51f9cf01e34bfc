/*
 * Event payload carrying an integer errno, left at 0 by the parameterless constructor.
 */
using Game.Clothes;
using Game.Core.Event;
namespace Game.Play.Competition
{
	public sealed class CompetitionEvent : EventBase
	{
        public int errno;

        public CompetitionEvent()
		{
		}

		public CompetitionEvent(int arg1)
		{
            errno = arg1;
		}

    }
}
