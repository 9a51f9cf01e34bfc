/*
 * Holds one job's remaining use count and deadline, read from JSON by PlayerSchedule.
 */
namespace Game.Play.Schedule
{
	internal class JobSchedule
	{
		public JobSchedule ()
		{
		}
		
		public int times{get;set;}
		public int deadline{get;set;}
	}
}
