using System;
using VocomInterface;
using VocomInterface.Data;

namespace VocomDevices
{
    /// <summary>
    /// This class represents a device which is updated. Also the progress is stored.
    /// A device could be connected to the Update Devices panel.
    /// </summary>
    public class UpdateItem
    {
        public event EventHandler Updated;

        /// <summary>
        /// Device class name.
        /// Used in debug messages for distinction of the different update item devices
        /// e.g.: if a device was updated twice in a single packet of packets.
        /// </summary>
        protected virtual string CLASS_NAME { get; } = "UpdateItem";

        /// <summary>
        /// Guards Progress, State, Result and CallbackResult as one group, so readers never see a
        /// mix of old and new values.
        /// </summary>
        private readonly object valuesLock = new object();

        public int Progress { get; private set; }

        public UpdateState State { get; private set; }

        public string SerialNumber { get; set; } = string.Empty;

        /// <summary>
        /// NullPointer stands for "no device attached". Attach sets Success and Detach restores
        /// NullPointer.
        /// </summary>
        public ConfigApiResult Result { get; private set; } = ConfigApiResult.NullPointer;

        public bool CallbackResult { get; private set; }

        public UpdateProgressCallback UpdateCallback { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public UpdateItem()
        {
            // Created once, so UpdateCallback always refers to this item's own handler.
            this.UpdateCallback = new UpdateProgressCallback(this.UpdateProgressHandler);
        }

        /// <summary>
        /// Attach a device to the update item.
        /// </summary>
        /// <param name="SerialNumber">The device which should be updated.</param>
        public void Attach(string SerialNumber)
        {
            lock (this.valuesLock)
            {
                this.SerialNumber = SerialNumber;
                Progress = 0;
                State = UpdateState.None;
                Result = ConfigApiResult.Success;
                CallbackResult = true;
            }
        }

        /// <summary>
        /// Detach a device from the update item.
        /// </summary>
        public void Detach()
        {
            lock (this.valuesLock)
            {
                this.SerialNumber = string.Empty;
                Progress = 0;
                State = UpdateState.None;
                Result = ConfigApiResult.NullPointer;
                CallbackResult = false;
            }
        }

        /// <summary>
        /// Sets the values and returns true if one of the input values differs to the stored ones.
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="state"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool SetValues(int progress, UpdateState state, ConfigApiResult result)
        {
            bool ret;
            lock (this.valuesLock)
            {
                // The comparison uses the old values before they are overwritten. It returns true
                // if any of the three changed.
                ret = (Progress != progress) || (State != state) || !(Result == result);
                Progress = progress;
                State = state;
                Result = result;
            }
            return ret;
        }

        public void GetValues(out int progress, out UpdateState state, out ConfigApiResult result)
        {
            lock (this.valuesLock)
            {
                progress = Progress;
                state = State;
                result = Result;
            }
        }

        /// <summary>
        /// An empty or non-matching serial returns NullPointer with progress 0 and state None. The
        /// match is ordinal and case-sensitive.
        /// </summary>
        public ConfigApiResult GetValues(string serialNumber, out UpdateState state, out int progress)
        {
            progress = 0;
            state = UpdateState.None;

            if (string.IsNullOrEmpty(serialNumber))
            {
                return ConfigApiResult.NullPointer;             // not a valid parameter
            }
            else if (!serialNumber.Equals(this.SerialNumber))
            {
                return ConfigApiResult.NullPointer;             // not a valid device
            }

            ConfigApiResult result;
            GetValues(out progress, out state, out result);
            return result;
        }

        /// <summary>
        /// Update progress handler callback.
        /// Parses the text and updates the progress, state and result data.
        /// </summary>
        /// <param name="text">String containing the progress status.</param>
        /// <returns>Returns true when a device is found.</returns>
        public bool UpdateProgressHandler(string text)
        {
            // Blank text changes nothing and reports false.
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            try
            {
                Logger.Debug(CLASS_NAME + " UpdateProgressHandler Param: " + text);

                // text is either "<errorCode> <progressValue>" or
                // text is [<Data strSelData> status=<state> progress=<progress>]
                string[] subStrings = text.Split(new char[] { ' ', '%', '=' });

                // Set default to former status.
                GetValues(out int progress, out UpdateState state, out ConfigApiResult result);
                // Current values are passed by ref, so anything the text does not mention keeps
                // its value. For example, "0 upload 45%" splits into ["0", "upload", "45", ""].
                ProcessValues(subStrings, ref progress, ref state, ref result);

                // Cap progress within range because multiple update parts were inconsistent and no sequential progress was reported
                if (progress < 0)
                {
                    // For example, -5 becomes 0 and 130 becomes 100.
                    progress = 0;
                }

                if (progress > 100)
                {
                    progress = 100;
                }

                // Update progress and status of device
                if (SetValues(progress, state, result))
                {
                    // This is raised outside the lock and only when a value changed. Handlers run
                    // on the thread that invoked the callback.
                    this.Updated?.Invoke(this, EventArgs.Empty);   // Not multithreaded - be aware multithreaded writing to devices is done.
                }
            }
            catch
            {
                // Any exception, including one from an Updated handler, yields false. Values
                // already stored by SetValues are kept.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Process the values to a device to be updated.
        /// </summary>
        /// <param name="subStrings">The device which should be updated.</param>
        /// <param name="progress">Returns the upload progress info to be updated</param>
        /// <param name="state">Return the device state</param>
        /// <param name="result">Return device update result</param>
        protected virtual void ProcessValues(string[] subStrings, ref int progress, ref UpdateState state, ref ConfigApiResult result)
        {
            // A non-numeric first token keeps the previous result. A numeric one is cast without
            // checking that it is a defined ConfigApiResult value.
            if (subStrings.Length > 0 && !string.IsNullOrWhiteSpace(subStrings[0]))
            {
                // The prefix is the result used for setting the according result strings for the devices.
                string errorCode = subStrings[0];

                if (int.TryParse(errorCode, out int parsedErrorCode))
                {
                    result = (ConfigApiResult)parsedErrorCode;
                }
                else
                {
                    Logger.Warning("Unknown UpdateProgress error code <" + errorCode + ">");
                }
            }

            // The infix is the operation used to handle the current state of the device
            // during the update process.
            if ((subStrings.Length > 1) && (!string.IsNullOrWhiteSpace(subStrings[1])))
            {
                string updatePhase = subStrings[1];
                if (!string.IsNullOrWhiteSpace(updatePhase))
                {
                    // The match is a case-sensitive substring test, so a phase token containing
                    // "upload" or "progress" anywhere qualifies.
                    if (updatePhase.Contains("upload") || updatePhase.Contains("progress"))
                    {
                        // State changes only when a third token exists. It becomes Upload when the
                        // phase contains "upload", otherwise Update, even if the number fails to
                        // parse.
                        if ((subStrings.Length > 2) && (!string.IsNullOrWhiteSpace(subStrings[2])))
                        {
                            string progressValue = subStrings[2];

                            if (int.TryParse(progressValue, out int parsedProgress))
                            {
                                progress = parsedProgress;
                            }
                            else
                            {
                                Logger.Warning("Unknown UpdateProgress value <" + progressValue + ">");
                            }

                            // Newer SF1 versions will report 'progress' as well.
                            state = updatePhase.Contains("upload") ? UpdateState.Upload : UpdateState.Update;
                        }
                        else
                        {
                            Logger.Warning("Unknown UpdateProgress - no value");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(updatePhase) && updatePhase.Contains("error"))
                    {
                        Logger.Error("UpdateProgress ERROR: <" + string.Join(" ", subStrings) + ">");
                    }
                    else if (!string.IsNullOrWhiteSpace(updatePhase) && updatePhase.Contains("update"))
                    {
                        // Phases containing "update" but none of the words above leave all values
                        // unchanged.
                        ;   // Ignore additional status messages from SF01. The messages are currently uninteresting.
                    }
                    else
                    {
                        Logger.Warning("Unknown UpdateProgress operation name <" + updatePhase + ">");
                    }
                }
            }
            else
            {
                // The result compared here is either the one just parsed or the former one.
                if (result != ConfigApiResult.CompleteReceived)   // Ignore empty updates, e.g.: heartbeat with no operation status.
                {
                    Logger.Warning("Unknown UpdateProgress - no operation name.");
                }
            }
        }
    }
}
