using System;

namespace CustomControls.SensorControls
{
    /// <summary>
    /// Event data holding a string ID; without an argument the ID is "0".
    /// </summary>
    public class ButtonDelArg :EventArgs
    {
        public string ID;
        /// <summary>
        /// default constructor for ID string
        /// </summary>
        public ButtonDelArg()
        {
            ID = "0";
        }


        /// <summary>
        /// constructor which accepts ID variable
        /// </summary>
        /// <param name="_id"></param>
        public ButtonDelArg(string _id)
        {
            ID = _id;
        }

    }
}
