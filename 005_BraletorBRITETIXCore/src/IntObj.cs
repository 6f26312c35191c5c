namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Boxed integer counter passed as the info object of a record visit, so the visitor can count.
    /// </summary>
    public class IntObj
    {
        public int Value;

        public IntObj(int AValue)
        {
            Value = AValue;
        }
    }
}
