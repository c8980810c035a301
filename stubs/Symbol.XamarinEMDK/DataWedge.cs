// Stand-in for the Zebra device's DataWedge service written for this project (part of the Zebra
// scanner stand-ins): it takes the profile configuration the app broadcasts
// ("com.symbol.datawedge.api.ACTION" with SET_CONFIG) and, when the host example scans, sends the
// barcode as the intent the profile's INTENT plugin asks for.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Symbol.DataWedge
{
    public static class DataWedgeService
    {
        public const string ApiAction = "com.symbol.datawedge.api.ACTION";
        public const string SetConfig = "com.symbol.datawedge.api.SET_CONFIG";
        public const string DataStringTag = "com.motorolasolutions.emdk.datawedge.data_string";
        public const string LabelTypeTag = "com.motorolasolutions.emdk.datawedge.label_type";
        public const string SourceTag = "com.motorolasolutions.emdk.datawedge.source";
        const int DeliveryStartActivity = 0;
        const int DeliveryStartService = 1;

        static readonly object _lock = new object();
        static ConfigReceiver _receiver;
        static string _intentAction;
        static int _intentDelivery = 2;
        static bool _intentOutput;

        /// <summary>The intent action the app's profile asked for (null before any configuration).</summary>
        public static string IntentAction
        {
            get
            {
                lock (_lock)
                {
                    return _intentAction;
                }
            }
        }

        /// <summary>Starts listening to the app's configuration broadcasts (the device runs DataWedge).</summary>
        public static void Start()
        {
            lock (_lock)
            {
                if (_receiver != null)
                {
                    return;
                }
                _receiver = new ConfigReceiver();
            }
            ActivityThread.Current.EnsureApplication().RegisterReceiver(_receiver, new IntentFilter(ApiAction));
        }

        /// <summary>Scans a barcode: it goes out as the profile's intent, with its data and label type.</summary>
        public static bool Scan(string data, string labelType = "LABEL-TYPE-CODE128")
        {
            string action;
            int delivery;
            lock (_lock)
            {
                if (!_intentOutput || _intentAction == null)
                {
                    return false;
                }
                action = _intentAction;
                delivery = _intentDelivery;
            }
            var intent = new Intent(action);
            intent.PutExtra(DataStringTag, data);
            intent.PutExtra(LabelTypeTag, labelType);
            intent.PutExtra(SourceTag, "scanner");
            var context = Application.Context;
            switch (delivery)
            {
                case DeliveryStartActivity:
                    context.StartActivity(intent);
                    break;
                case DeliveryStartService:
                    context.StartService(intent);
                    break;
                default:
                    context.SendBroadcast(intent);
                    break;
            }
            return true;
        }

        static void Configure(Bundle config)
        {
            var plugin = config?.GetBundle("PLUGIN_CONFIG");
            if (plugin == null || plugin.GetString("PLUGIN_NAME") != "INTENT")
            {
                return;
            }
            var parameters = plugin.GetBundle("PARAM_LIST");
            if (parameters == null)
            {
                return;
            }
            lock (_lock)
            {
                _intentOutput = parameters.GetString("intent_output_enabled") == "true";
                _intentAction = parameters.GetString("intent_action");
                _intentDelivery = parameters.GetInt("intent_delivery", 2);
            }
        }

        sealed class ConfigReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent) => Configure(intent.GetBundleExtra(SetConfig));
        }
    }
}
