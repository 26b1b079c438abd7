using System;
using VocomInterface;
using VocomInterface.Data;

namespace VocomDevices
{
    /// <summary>
    /// This class represents a device which is updated. Also the progress is stored.
    /// A device could be connected to the Update Devices panel.
    /// </summary>
    public class UpdateItem2 : UpdateItem
    {
        /// <summary>
        /// Process the values to a device to be updated.
        /// </summary>
        /// <param name="subStrings">The device which should be updated.</param>
        /// <param name="progress">Returns the upload progress info to be updated</param>
        /// <param name="state">Return the device state</param>
        /// <param name="result">Return device update result</param>
        protected override void ProcessValues(string[] subStrings, ref int progress, ref UpdateState state, ref ConfigApiResult result)
        {
            // For example, "UpdateTask=1 UpdateState=UPLOAD UpdateStatus=0 UpdateProgress=40%"
            // splits into 9 tokens; the trailing '%' gives the ninth, empty one. Text of any other
            // shape leaves every value unchanged and logs nothing.
            if ((subStrings.Length > 8) && (subStrings[0] == "UpdateTask") &&
                (subStrings[2] == "UpdateState") &&
                (subStrings[4] == "UpdateStatus") &&
                (subStrings[6] == "UpdateProgress"))
            {
                string updatePhase = subStrings[3];
                string errorCode = subStrings[5];
                string progressValue = subStrings[7];

                // UPDATE2 must be tested before UPDATE, because "UPDATE2" also contains "UPDATE".
                if (updatePhase.Contains("UPLOAD"))
                {
                    state = UpdateState.Upload;
                }
                else if (updatePhase.Contains("UPDATE2"))
                {
                    state = UpdateState.Update2;
                }
                else if (updatePhase.Contains("UPDATE"))
                {
                    state = UpdateState.Update;
                }
                else if (updatePhase.Contains("REBOOT"))
                {
                    state = UpdateState.Reboot;
                }
                else if (updatePhase.Contains("DONE"))
                {
                    state = UpdateState.Done;
                }
                else if (updatePhase.Contains("ERROR"))
                {
                    state = UpdateState.Error;
                    Logger.Error("UpdateProgress ERROR: <" + string.Join(" ", subStrings) + ">");
                }
                else
                {
                    // An unknown phase keeps the previous state, but code and progress are still
                    // applied.
                    Logger.Warning("Unknown UpdateProgress operation name <" + updatePhase + ">");
                }

                if (int.TryParse(errorCode, out int parsedErrorCode))
                {
                    result = (ConfigApiResult)parsedErrorCode;
                }
                else
                {
                    Logger.Warning("Unknown UpdateProgress error code <" + errorCode + ">");
                }

                if (int.TryParse(progressValue, out int parsedProgress))
                {
                    progress = parsedProgress;
                }
                else
                {
                    Logger.Warning("Unknown UpdateProgress value <" + progressValue + ">");
                }
            }
        }

        /// <summary>
        /// This is the log prefix that tells this item's messages apart from UpdateItem's.
        /// </summary>
        protected override string CLASS_NAME { get; } = "UpdateItem2";
    }
}
