/*
 * Pairs a value's description with its unit; the default constructor sets both to empty strings
 * rather than null.
 */
namespace CustomControls
{
    public class ValuesDescriptions
    {
        public string Description;
        public string Unit;
        public ValuesDescriptions()
        {
            Description = "";
            Unit = "";
        }
        public ValuesDescriptions(string _descp, string _unit)
        {
            Description = _descp;
            Unit = _unit;
        } 
    }
}
