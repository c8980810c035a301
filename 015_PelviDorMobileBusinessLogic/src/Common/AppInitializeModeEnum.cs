namespace PelviDor.Mobile.Business.Logic.Common
{
    /// <summary>
    /// How the app was started, as given to the bootstrapper.
    /// </summary>
    public enum AppInitializeModeEnum
    {
        #region Public creators
        Normal, Recovery, PushNotification

        #endregion Public creators
    }
}
