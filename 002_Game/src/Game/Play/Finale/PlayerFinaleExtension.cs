
/*
 * Two small read-only records filled by the finale data reply: Future pairs an id with an average,
 * and FinaleReward pairs an item with a count. Their values are set only in the constructors.
 */
namespace Game.Play.Finale
{
    public class Future
    {
        public Future(int id, int avg)
        {
            ID = id;
            Avg = avg;
        }

        public int ID { get; private set; }
        public int Avg { get; private set; }
    }

    public class FinaleReward
    {
        public FinaleReward(int item, int count)
        {
            Item = item;
            Count = count;
        }

        public int Item { get; private set; }
        public int Count { get; private set; }
    }
} 
