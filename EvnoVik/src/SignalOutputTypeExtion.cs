namespace EvnoVik
{
    public static class SignalOutputTypeExtion 
    {
        /// <summary>
        /// Picks the audiogram symbol conduction type for a device output. Free field is split
        /// further by hearing condition.
        /// </summary>
        public static SymbolConductionTypes ToSymbolConductionTypes(this SignalOutputTypeDevice signalOutput, HearingConditionDevice hCondition)
        {
            var result = SymbolConductionTypes.UnDefined;
            // Outputs with no case, such as NoSignalOutput or Unknown, keep UnDefined, since there
            // is no default branch.
            switch (signalOutput)
            {
                case SignalOutputTypeDevice.AirConductor:
                    result = SymbolConductionTypes.Phone;
                    break;
                case SignalOutputTypeDevice.InsertPhone:
                    result = SymbolConductionTypes.InsertPhone;
                    break;
                case SignalOutputTypeDevice.BoneConductor:
                    result = SymbolConductionTypes.BC;
                    break;
                case SignalOutputTypeDevice.BoneConductorForehead:
                    result = SymbolConductionTypes.BCForehead;
                    break;
                // Example: free field with Unaided gives FF, with Aided gives FFAided, and with
                // CochlearImplant gives FFCI. Any other condition, such as NoCondition, leaves
                // UnDefined.
                case SignalOutputTypeDevice.FreeField:
                    if (hCondition == HearingConditionDevice.Unaided) {
                        result = SymbolConductionTypes.FF;
                    } else if (hCondition == HearingConditionDevice.Aided) {
                        result = SymbolConductionTypes.FFAided;
                    } else if (hCondition == HearingConditionDevice.CochlearImplant) {
                        result = SymbolConductionTypes.FFCI;
                    }
                    break;
            }
            return result;
        }
    }
}
