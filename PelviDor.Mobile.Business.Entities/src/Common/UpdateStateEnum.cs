/*
 * Enumerates update states, each tagged with a StringValue attribute that carries an upper-case
 * and a mixed-case string form. The _Beta members sit beside their plain counterparts.
 */
using JalvaNex.Libraries.Utilities.Attributes;
using MvvmCross;
using MvvmCross.Localization;

namespace PelviDor.Mobile.Business.Entities.Common
{
    public enum UpdateStateEnum
    {
        [StringValue("UPDATE", "Update")]
        Update,
        [StringValue("UPDATE_BETA", "Update_Beta")]
        Update_Beta,
        [StringValue("FORCEUPDATE", "ForceUpdate")]
        ForceUpdate,
        [StringValue("FORCEUPDATE_BETA", "ForceUpdate_Beta")]
        ForceUpdate_Beta,
        [StringValue("WAIT", "Wait")]
        Wait,
        [StringValue("READY", "Ready")]
        Ready,
        [StringValue("READY_BETA", "Ready_Beta")]
        Ready_Beta,
        /// <summary>
        /// Unknown is not the first member, so default(UpdateStateEnum), with value 0, is Update
        /// and not Unknown.
        /// </summary>
        [StringValue("UNKNOWN", "Unknown")]
        Unknown,
        [StringValue("OK", "Ok")]
        Ok,
    }
}
