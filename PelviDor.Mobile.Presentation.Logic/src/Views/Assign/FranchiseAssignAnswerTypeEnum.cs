/*
 * Answers to a franchise assignment prompt, numbered 0 to 4. UNKNOWN equals NoAnswer, so both read
 * as 0.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.Assign {
    public enum FranchiseAssignAnswerTypeEnum {
        NoAnswer = 0,
        BarcodeFranchise = 1,
        NewFranchise = 2,
        UserFranchise = 3,
        Refuse = 4,
        UNKNOWN = NoAnswer,
    }
}
