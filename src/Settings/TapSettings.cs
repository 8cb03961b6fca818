/*
 * Defines the read-only settings interface and a Unity ScriptableObject asset that supplies its
 * values from serialized inspector fields. Only the app id, app name and premium flag are
 * serialized. Version and SDK type are private fixed defaults that every asset reports unchanged.
 * EarnedEnabled is hard-wired to true, so the asset offers no way to turn earned currency off,
 * while PremiumEnabled comes from the premium checkbox.
 */
using System;
using AlmeRel.Unity;
using UnityEngine;

namespace AlmeRel.Unity.Settings
{
    public interface ITapSettings
    {
        string AppName { get; }
        string Version { get; }
        int AppID { get; }
        string SdkType { get; }
        bool EarnedEnabled { get; }
        bool PremiumEnabled { get; }
    }

    public class TapSettings : ScriptableObject, ITapSettings
    {
        public enum TapLog
        {
            WARNING, ERROR, ALL, DISABLED
        }

        /* Modify values to indicate correct app/game id
         */
        [Tooltip("Add your current game/app id from the developer console")]
        [SerializeField] private int appID;
        /// <summary>
        /// Not serialized, so the inspector cannot change it and every asset returns this same
        /// string.
        /// </summary>
        private string version = "v0.0.1";
        [Tooltip("Enter your game name")]
        [SerializeField] private string appName = "App Name";
        [Tooltip("Enable premium currency in your game?")]
        [SerializeField] private bool premiumEnabled = true;

        /// <summary>
        /// Also fixed and not serialized, like version.
        /// </summary>
        private string sdkType = "Open Economy";

        //control logs to appear in console
        public TapLog logType = TapLog.ALL;


        public string Version
        {
            get
            {
                return version;
            }
        }

        public string AppName
        {
            get
            {
                return appName;
            }
        }

        public int AppID
        {
            get
            {
                return appID;
            }
        }

        public string SdkType
        {
            get
            {
                return sdkType;
            }
        }

        public bool EarnedEnabled
        {
            get
            {
                // Returns true whatever the asset holds; unlike premium, there is no backing
                // field.
                return true;
            }
        }

        public bool PremiumEnabled
        {
            get
            {
                return premiumEnabled;
            }
        }
    }
}
