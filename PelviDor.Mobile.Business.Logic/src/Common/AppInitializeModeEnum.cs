namespace PelviDor.Mobile.Business.Logic.Common
{
    /// <summary>
    /// How the app was started, as given to the bootstrapper.
    /// </summary>
    public enum AppInitializeModeEnum
    {
        #region Public creators
        Normal, Recovery, PushNotification,

        // Names the app's setup and screens set the mode under: a start from an initial activity
        // is a normal one, a process restored into another activity (Splash) or opened from a
        // notification (FinalTasksOnly) recovers the session, a push received in the background
        // (WebApi) is a push notification start. FirstExecution is a mode of its own.
        Initial = Normal,
        Splash = Recovery,
        FinalTasksOnly = Recovery,
        WebApi = PushNotification,
        FirstExecution

        #endregion Public creators
    }
}
