/*
 * Holds the data for asking which franchise a scanned service should go to, the answers given, and
 * helpers over them. Answers are kept as a list of question/answer pairs and looked up by the
 * question's barcode franchise and new franchise. GetVolumesInfo builds the volume counter text
 * shown for an assignment.
 */
using System.Collections.Generic;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using MvvmCross.Localization;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    public class FranchiseAssignmentAnswer
    {
        public FranchiseAssignAnswerTypeEnum AnswerType { get; set; }
        public string FranchiseChosen { get; set; }
    }

    public class FranchiseAssignmentQuestion
    {
        public string UserFranchise { get; set; }
        public string BarcodeFranchise { get; set; }
        public string NewFranchise { get; set; }
        public string ServiceNumber { get; set; }
        public string Title { get; set; }
        public List<KeyValuePair<string, FranchiseAssignAnswerTypeEnum>> Options { get; set; }
    }

    static class ServiceAssignmentExtensions
    {
        /// <summary>
        /// Matches on both franchise strings with ordinal equality and ignores the other question
        /// fields, so two questions with the same pair count as one.
        /// </summary>
        public static bool AnswerExists(this List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> answers, string barcodeFranchise, string newFranchise)
        {
            return answers.Any(a => a.Key.BarcodeFranchise == barcodeFranchise && a.Key.NewFranchise == newFranchise);
        }

        public static FranchiseAssignmentAnswer GetAnswer(this List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> answers, string barcodeFranchise, string newFranchise)
        {
            // First throws InvalidOperationException when nothing matches, so call AnswerExists
            // beforehand; if there are duplicates, the earliest added answer wins.
            return answers.Where(a => a.Key.BarcodeFranchise == barcodeFranchise && a.Key.NewFranchise == newFranchise).First().Value;
        }

        public static bool BarcodeFranchiseExists(this List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> answers, string barcodeFranchise)
        {
            return answers.Any(a => a.Key.BarcodeFranchise == barcodeFranchise);
        }

        /// <summary>
        /// The two-argument form binds to this extension because List.Add takes a single item.
        /// </summary>
        public static void Add(this List<KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>> answers, FranchiseAssignmentQuestion question, FranchiseAssignmentAnswer answer)
        {
            answers.Add(new KeyValuePair<FranchiseAssignmentQuestion, FranchiseAssignmentAnswer>(question, answer));
        }

        public static void Add(this List<KeyValuePair<string, FranchiseAssignAnswerTypeEnum>> options, string key, FranchiseAssignAnswerTypeEnum value)
        {
            options.Add(new KeyValuePair<string, FranchiseAssignAnswerTypeEnum>(key, value));
        }

        public static string GetVolumesInfo(this IAssignmentPresentation assignmentPresentation, ITextLanguageBinder textSource)
        {
            if (!assignmentPresentation.ShowVolumeInfo)
                return "";

            // A value of -1 marks an unknown count and is shown as ?. Example: 3 read with a total
            // of -1 gives 3/? for an added service.
            var volumesRead = assignmentPresentation.VolumesRead == -1 ? "?" : assignmentPresentation.VolumesRead.ToString();
            var volumesTotal = assignmentPresentation.VolumesTotal == -1 ? "?" : assignmentPresentation.VolumesTotal.ToString();

            // Only added services show the counter; all others get the localized text under the
            // Volumes_UnDoc key, whatever the counts.
            if (assignmentPresentation.AddedService)
                return $"{volumesRead}/{volumesTotal}";
            else
                return textSource.GetText("ServiceAssignmentModel_AssignmentPresentation_Volumes_UnDoc");
        }
    }
}
