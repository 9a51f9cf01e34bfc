
/*
 * Mutable pair of id and amount held in public fields.
 */
namespace Game.Play.Interaction
{
    public class BonusData
    {
        public int id;
        public int amount;

        public BonusData()
        {

        }
    }
} 
