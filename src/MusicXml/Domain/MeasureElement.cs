/*
 * Serializable pair of an element type tag and an untyped element object.
 */
namespace MusicXml.Domain
{
    [System.Serializable]
    public class MeasureElement
    {
        public MeasureElementType Type;

        public object Element = new object();
    }
}
