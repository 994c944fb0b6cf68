/*
 * Holds firmware-update state on one shared instance and sends the device commands that query and
 * start updates. The handel methods take the parameter text of FUS, FUP and FUE responses and
 * split it with Utils.SmartSplit. They publish the result through properties whose setters raise
 * OnPropertyChanged, so bound views refresh. The Check methods send "?FUA" queries through
 * CommandV2.GetQuery and turn the reply into a model or a string. The StartUpdate methods send
 * "#FUP" commands through CommandV2.SendCommand and return its boolean result.
 */
using System;
using System.Threading.Tasks;

namespace Valbedor.BLE
{
    public class UpdateModel : BaseModel
    {
        /// <summary>
        /// The single instance is created eagerly, and the private constructor below keeps it the
        /// only one.
        /// </summary>
        static readonly UpdateModel instance = new UpdateModel();
        UpdatingModel updateStart;

        UpdatingModel updateEnd;
        bool isFUP = false;
        bool isFUS = false;
        bool isFUE = false;

        string updateProgress;

        UpdateModel() { }

        public static UpdateModel Instance
        {
            get
            {
                return instance;
            }
        }

        public UpdatingModel UpdateStart
        {
            get
            {
                return updateStart;
            }
            set
            {
                updateStart = value;
                // Setters raise the notification every time, even when the new value equals the
                // old one.
                OnPropertyChanged("UpdateStart");
            }
        }

        public string UpdateProgress
        {
            get
            {
                return updateProgress;
            }
            set
            {
                updateProgress = value;
                OnPropertyChanged("UpdateProgress");
            }
        }


        public UpdatingModel UpdateEnd
        {
            get
            {
                return updateEnd;
            }
            set
            {
                updateEnd = value;
                OnPropertyChanged("UpdateEnd");
            }
        }

        public bool IsFUP
        {
            get
            {
                return isFUP;
            }
            set
            {
                isFUP = value;
                OnPropertyChanged("IsFUP");
            }
        }

        public bool IsFUS
        {
            get
            {
                return isFUS;
            }
            set
            {
                isFUS = value;
                OnPropertyChanged("IsFUS");
            }
        }

        public bool IsFUE
        {
            get
            {
                return isFUE;
            }
            set
            {
                isFUE = value;
                OnPropertyChanged("IsFUE");
            }
        }


        /// <summary>
        /// Needs at least two fields: the first is stored as the update type and the second as the
        /// version. With fewer, the method returns and the previous UpdateStart stays as it was.
        /// </summary>
        public void handelFUS_ResposneParameter(String value)
        {
            String[] values = Utils.SmartSplit(value);
            if (values.Length < 2) return;
            UpdateStart = new UpdatingModel();
            UpdateStart.UpdateType = values[0];
            UpdateStart.UpdateVersion = values[1];

        }

        public void handelFUP_ResposneParameter(String value)
        {
            String[] values = Utils.SmartSplit(value);
            if (values.Length < 2) return;

            // Only the second field is kept as progress; the first counts toward the length check
            // but is otherwise discarded.
            UpdateProgress = values[1];
        }

        public void handelFUE_ResposneParameter(String value)
        {
            String[] values = Utils.SmartSplit(value);
            if (values.Length < 2) return;
            // Each response replaces UpdateEnd with a new object rather than changing the existing
            // one.
            UpdateEnd = new UpdatingModel();
            UpdateEnd.UpdateType = values[0];
            UpdateEnd.UpdateComplete = values[1];
        }

        /// <summary>
        /// Reports failure through IsError rather than an exception, for a null reply or one that
        /// splits into fewer than two fields. For a reply that splits into ["a","b"], Main becomes
        /// "a" and Net becomes "b"; extra fields are ignored.
        /// </summary>
        public async Task<UpdateCheckModel> CheckFirmwareUpdate()
        {
            UpdateCheckModel updateCheck = new UpdateCheckModel();
            String result = await CommandV2.GetQuery("?FUA");
            if (result == null) { updateCheck.IsError = true; return updateCheck; }
            String[] sSplit = Utils.SmartSplit(result);
            if (sSplit.Length < 2) { updateCheck.IsError = true; return updateCheck; }
            updateCheck.Main = sSplit[0];
            updateCheck.Net = sSplit[1];
            return updateCheck;
        }

        /// <summary>
        /// Returns the literal "error" for a null reply or an empty split, so callers must compare
        /// against that string. Otherwise only the first field is returned.
        /// </summary>
        public async Task<String> CheckFirmwareUpdate_Main()
        {
            String result = await CommandV2.GetQuery("?FUA 0");
            if (result == null) return "error";
            String[] sSplit = Utils.SmartSplit(result);
            if (sSplit.Length == 0) return "error";
            return sSplit[0];
        }

        /// <summary>
        /// Same handling as the main check, but with argument 1 in the query.
        /// </summary>
        public async Task<String> CheckFirmwareUpdate_Net()
        {
            String result = await CommandV2.GetQuery("?FUA 1");
            if (result == null) return "error";
            String[] sSplit = Utils.SmartSplit(result);
            if (sSplit.Length == 0) return "error";
            return sSplit[0];
        }


        /// <summary>
        /// No local state changes here; the update properties change only when the handel methods
        /// are called.
        /// </summary>
        public async Task<bool> StartUpdate() {
            return await CommandV2.SendCommand("#FUP");
        }

        public async Task<bool> StartUpdate_Main()
        {
            return await CommandV2.SendCommand("#FUP 0");
        }

        public async Task<bool> StartUpdate_Net()
        {
            return await CommandV2.SendCommand("#FUP 1");
        }
    }
}
