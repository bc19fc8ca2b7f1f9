/*
 * Serializable measure attributes. The constructor sets divisions to zero, and the key, time and
 * clef objects are preallocated.
 */
namespace MusicXml.Domain
{
    [System.Serializable]
    public class MeasureAttributes
    {
        public MeasureAttributes()
        {
            this.Divisions = 0;
        }

        public int Divisions;

        public Key Key = new Key();

        public MeterTime Time = new MeterTime();

        public Clef Clef = new Clef();
    }
}
