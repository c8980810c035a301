/*
 * Loads the instructions of the assistant linked to one service, groups them by screen, and later
 * filters them by the state of the ongoing execution. The private constructor forces creation
 * through GetInstanceAsync, which awaits LoadAsync, so AssistantInstructions is set (possibly
 * empty) before the instance is returned. LoadAsync goes from the service to its assistant, then
 * to the instruction ids listed in the assistant, then to each instruction's step type. Only step
 * types accepted by ValidateStepType become AssistantInstruction entries. GetInstructionsAsync and
 * HasAssistantAsync send each entry's condition flags to InstructionsConditionsManager, together
 * with the CurrentExecution kept from construction. GetAssistantCaptureAsync and
 * ValidateAssistantsCompatibilityAsync read assistant data directly and do not use the loaded
 * instructions.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using MvvmCross;
using MvvmCross.Logging;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Business.Logic.Operation.Assistants.Conditions;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants
{
    /// <summary>
    /// Holds the per-screen instruction set of one service and answers queries about it for the
    /// current execution.
    /// </summary>
    public class AssistantLogic
    {
        #region Constants

        /// <summary>
        /// Placeholder de la descripción de la instrucción que se va a sustituir por el documento asociado.
        /// </summary>
        private const string _documentNamePlaceholder = "%DOC%";

        /// <summary>
        /// Placeholder de la descripción de la instrucción que se va a sustituir por los bultos de la expedición.
        /// </summary>
        private const string _volumesCountPlaceholder = "%BLT%";

        /// <summary>
        /// Removed, ignoring case, from the start of the first '§' element of a capture definition
        /// to give the capture title; for example "TITLE=Photo" becomes "Photo".
        /// </summary>
        private const string _captureDefinitionTitleRegex = "^TITLE=";

        /// <summary>
        /// Replacement pattern that, applied to an element fully matched by
        /// _captureDefinitionsRegex, returns only the named group.
        /// </summary>
        private const string _captureDefinitionRegexDocIndexReplace = "${docindex}";

        private const string _captureDefinitionRegexDocIdReplace = "${docid}";

        #endregion

        #region Fields

        /// <summary>
        /// Execution state set once in the constructor; it supplies the volume count for
        /// descriptions and is passed to every condition check.
        /// </summary>
        private readonly CurrentExecution _ongoingExecution;

        /// <summary>
        /// Assistant of the loaded service; stays null when the service or its assistant is not
        /// found, and then %DOC% is left untouched in descriptions.
        /// </summary>
        private Assistant _currentAssistant;

        /// <summary>
        /// Matches a whole capture type element of the form ID&lt;number&gt;=&lt;id&gt;, ignoring
        /// case; the anchors make any extra text before ID fail the match.
        /// </summary>
        private readonly Regex _captureDefinitionsRegex = new Regex(
            @"^ID(?<docindex>\d+)=(?<docid>.+)$", RegexOptions.IgnoreCase);

        #endregion

        #region Properties

        /// <summary>
        /// Instructions grouped by screen, in the order the repository returned them; a screen gets
        /// a key only once one of its instructions passes ValidateStepType, and every load replaces
        /// the whole dictionary.
        /// </summary>
        internal Dictionary<ScreenEnum, IList<AssistantInstruction>> AssistantInstructions { get; private set; }

        protected CurrentExecution OngoingExecution => _ongoingExecution;

        protected Assistant CurrentAssistant => _currentAssistant;

        #endregion

        #region Constructor

        private AssistantLogic(CurrentExecution ongoingExecution)
        {
            _ongoingExecution = ongoingExecution;
        }

        /// <summary>
        /// Construye, configura y devuelve una <see cref="AssistantLogic"/> según los datos recibidos por parámetro.
        /// </summary>
        /// <param name="serviceNumber">La expedición a partir de la cual se construirá el <see cref="AssistantLogic"/>.</param>
        /// <param name="ongoingExecution"><see cref="GlobalVariables.OngoingExecution"/></param>
        public static async Task<AssistantLogic> GetInstanceAsync(string serviceNumber, CurrentExecution ongoingExecution)
        {
            var logic = new AssistantLogic(ongoingExecution);
            // Loading finishes before the instance is handed out, because every query reads
            // AssistantInstructions.
            await logic.LoadAsync(serviceNumber).ConfigureAwait(continueOnCapturedContext: false);
            return logic;
        }

        /// <summary>
        /// Construye, configura y devuelve una <see cref="AssistantLogic"/> según los datos recibidos por parámetro.
        /// </summary>
        /// <param name="serviceNumber">La expedición a partir de la cual se construirá el <see cref="AssistantLogic"/>.</param>
        /// <param name="previousInstructions">Instrucciones cuya selección se aplica a las del asistente.</param>
        /// <param name="ongoingExecution"><see cref="GlobalVariables.OngoingExecution"/></param>
        public static async Task<AssistantLogic> GetInstanceAsync(string serviceNumber, IEnumerable<AssistantInstruction> previousInstructions, CurrentExecution ongoingExecution)
        {
            var logic = await GetInstanceAsync(serviceNumber, ongoingExecution);
            // Copies IsSelected from earlier instructions with matching Ids, so a rebuilt instance
            // keeps the user's earlier choices.
            logic.ChangeInstructionsSelection(previousInstructions);
            return logic;
        }

        #endregion

        #region Public-Methods

        private async Task LoadAsync(string serviceNumber)
        {
            // The repository is awaited first and the lookup second; if the lookup yields null,
            // the next overload leaves the instruction set empty.
            var service = await ((await AllServices.Instance)
                .GetServiceAsync(serviceNumber)).ConfigureAwait(continueOnCapturedContext: false);
            await LoadAsync(service).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Carga las instrucciones del asistente asociado a la expedición recibida por parámetro.
        /// </summary>
        /// <param name="service">La expedición a partir de la cual se cargarán las instrucciones.</param>
        private async Task LoadAsync(ServiceEntity service)
        {
            // Reset before the null checks so the dictionary is non-null even after the early
            // returns below.
            AssistantInstructions = new Dictionary<ScreenEnum, IList<AssistantInstruction>>();

            if (service is null)
            {
                return;
            }

            _currentAssistant = await
                ((await AllAssistants.Instance).GetAsync(service.Assistant))
                .ConfigureAwait(continueOnCapturedContext: false);

            if (_currentAssistant == null || string.IsNullOrEmpty(_currentAssistant.Instructions))
            {
                return;
            }

            // The assistant's Instructions text is a ';'-separated id list; entries that are not
            // integers after trimming are dropped, so "12; 7;x;" gives [12, 7].
            var instructionsIds = _currentAssistant.Instructions.Split(';').Where(instruction =>
            {
                return int.TryParse(instruction.TrimOrEmpty(), out _);
            }).Select(instruction =>
            {
                return Convert.ToInt32(instruction.TrimOrEmpty());
            }).ToList();

            var allInstructions = await AllInstructions.Instance;
            var allStepTypes = await AllStepTypes.Instance;
            var instructions = await allInstructions.GetAsync(instructionsIds);

            foreach (var instruction in instructions)
            {
                // Each instruction needs its step type to know its screen, step and action.
                var stepType = await allStepTypes.GetAsync(instruction.StepTypeId);

                // Step types that are missing, undefined, or do not match the service type drop
                // the instruction entirely.
                if (ValidateStepType(stepType, service.ServiceType) is false)
                {
                    continue;
                }

                // The value is a defined ScreenEnum member, because ValidateStepType already
                // checked it with Enum.IsDefined.
                var screen = (ScreenEnum)stepType.Screen;
                if (!AssistantInstructions.ContainsKey(screen))
                {
                    AssistantInstructions.Add(screen, new List<AssistantInstruction>());
                }
                // Description is built with the volume count at load time, and UpdateInstructions
                // can rebuild it later. ParentInstruction keeps the source so the raw text, with
                // its placeholders, stays available. IsSelected starts false until
                // ChangeInstructionsSelection copies earlier choices.
                AssistantInstructions[screen].Add(new AssistantInstruction
                {
                    Action = (ActionEnum)stepType.Action,
                    AssistantId = service.Assistant,
                    Conditions = instruction.Conditions,
                    Description = GetDescription(instruction, OngoingExecution.GetProcessedVolumesCount()),
                    Id = instruction.Id,
                    IsSelected = false,
                    G3Code = instruction.G3Code,
                    AnomalyObservations = instruction.Observation,
                    AnomalyObservationsStateParameterId = instruction.ObservationStateParameterId,
                    Order = instruction.Order,
                    Screen = screen,
                    Step = (StepEnum)stepType.Step,
                    ParentInstruction = instruction
                });
            }
        }

        /// <summary>
        /// Replaces %DOC% with the assistant's document name (only when an assistant is loaded) and
        /// %BLT% with the volume count. For example, "Load %BLT% items" with 3 volumes gives "Load
        /// 3 items". A null instruction or empty text gives "".
        /// </summary>
        private string GetDescription(Instruction instruction, int volumes)
        {
            if (instruction == null || string.IsNullOrEmpty(instruction.Description))
            {
                return "";
            }

            var description = instruction.Description;

            if (CurrentAssistant != null)
            {
                description = description.Replace(_documentNamePlaceholder, CurrentAssistant.DocumentName);
            }
            description = description.Replace(_volumesCountPlaceholder, volumes.ToString());

            return description;
        }

        /// <summary>
        /// Actualiza la descripción de las instrucciones sustituyendo los placeholders por los valores correspondientes.
        /// </summary>
        public string GetUpdatedDescription(AssistantInstruction instruction, int volumes)
        {
            // Rebuilt from ParentInstruction rather than from the current Description, because the
            // placeholders in the current one were already replaced.
            instruction.Description = GetDescription(instruction.ParentInstruction, volumes);

            return instruction.Description;
        }

        /// <summary>
        /// Refreshes the description of every loaded instruction on every screen with a new volume
        /// count.
        /// </summary>
        internal void UpdateInstructions(int volumes)
        {
            foreach (var instruction in AssistantInstructions.SelectMany(i => i.Value))
            {
                GetUpdatedDescription(instruction, volumes);
            }
        }

        /// <summary>
        /// Accepts a step type only if it exists and its action, screen and step are defined enum
        /// values. A PICK action also needs a PICK_SERVICE, and a DELIVER action a DELIVER_SERVICE;
        /// any other action passes whatever the service type.
        /// </summary>
        private bool ValidateStepType(StepType stepType, ServiceTypeEnum serviceType)
        {
            if (stepType is null)
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(ActionEnum), stepType.Action))
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(ScreenEnum), stepType.Screen))
            {
                return false;
            }

            if (!Enum.IsDefined(typeof(StepEnum), stepType.Step))
            {
                return false;
            }

            var action = (ActionEnum)stepType.Action;

            if (action is ActionEnum.PICK && serviceType is not ServiceTypeEnum.PICK_SERVICE)
            {
                return false;
            }

            if (action is ActionEnum.DELIVER && serviceType is not ServiceTypeEnum.DELIVER_SERVICE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Conditions are evaluated on each call, so the answer follows the current execution state
        /// rather than the state at load time.
        /// </summary>
        public async Task<bool> HasAssistantAsync(ScreenEnum screen)
        {
            if (AssistantInstructions.ContainsKey(screen) is false)
            {
                return false;
            }

            var instructionsValidated =
                await GetValidInstructionsAsync(AssistantInstructions[screen], screen).ConfigureAwait(continueOnCapturedContext: false);
            return instructionsValidated?.Count() > 0;
        }

        public Task<IEnumerable<AssistantInstruction>> GetInstructionsAsync(ScreenEnum screen)
        {
            // (StepEnum)(-1) acts as the "no step filter" marker tested in the overload below.
            return GetInstructionsAsync(screen, (StepEnum)(-1));
        }

        public async Task<IEnumerable<AssistantInstruction>> GetInstructionsAsync(ScreenEnum screen, StepEnum step)
        {
            if (AssistantInstructions.ContainsKey(screen) is false)
            {
                return Enumerable.Empty<AssistantInstruction>();
            }

            IEnumerable<AssistantInstruction> instructionsToValidate = AssistantInstructions[screen];

            if (step != (StepEnum)(-1))
            {
                // The step filter runs before the condition checks, so validators run only for
                // instructions on the requested step.
                instructionsToValidate =
                    instructionsToValidate.Where(instruction => instruction.Step == step).ToList();
            }

            var validInstructions =
                await GetValidInstructionsAsync(instructionsToValidate, screen).ConfigureAwait(continueOnCapturedContext: false);
            // Sorted by Order only after validation; OrderBy is stable, so instructions with equal
            // Order keep their load order.
            return validInstructions.OrderBy(instruction => instruction.Order);
        }

        /// <summary>
        /// Awaits each condition check one at a time and keeps the instructions that pass, in input
        /// order.
        /// </summary>
        private async Task<IEnumerable<AssistantInstruction>> GetValidInstructionsAsync(
            IEnumerable<AssistantInstruction> instructionsToValidate, ScreenEnum screen)
        {
            var validInstructions = new List<AssistantInstruction>();

            foreach (var item in instructionsToValidate)
            {
                if (await InstructionsConditionsManager
                    .ValidateAsync(item.Conditions, OngoingExecution)
                    .ConfigureAwait(continueOnCapturedContext: false))
                {
                    validInstructions.Add(item);
                }
            }

            return validInstructions;
        }

        public void ChangeInstructionsSelection(IEnumerable<AssistantInstruction> selectedInstructions)
        {
            // A null or empty selection leaves every current flag unchanged.
            if (selectedInstructions is null || selectedInstructions.Count() == 0)
            {
                return;
            }

            foreach (var instruction in AssistantInstructions.SelectMany(i => i.Value))
            {
                // Matches on Id only; instructions missing from the selection keep their flag, and
                // with duplicate Ids the first match wins.
                var selectedInstruction = selectedInstructions.FirstOrDefault(i => i.Id == instruction.Id);
                if (selectedInstruction != null)
                {
                    instruction.IsSelected = selectedInstruction.IsSelected;
                }
            }
        }

        /// <summary>
        /// Builds a capture description from the assistant's definition text. The first '§' element
        /// is the title, and each later element of the form ID&lt;index&gt;=&lt;id&gt; that names a
        /// known capture type becomes an option. Returns null when the service's assistant is not
        /// found; throws ArgumentException for an empty definition and FormatException when there
        /// is no '§'.
        /// </summary>
        public async Task<AssistantCapture> GetAssistantCaptureAsync(AssistantCaptureEnum assistantCapture, ServiceEntity service, string documentCaptureId, bool isOptional)
        {
            var allAssistants = await AllAssistants.Instance;

            if (await allAssistants.GetAsync(service.Assistant) is null)
            {
                return null;
            }

            string captureDefinition = await allAssistants.GetCaptureDefinitionAsync(assistantCapture, service, true);

            if (string.IsNullOrEmpty(captureDefinition))
            {
                throw new ArgumentException($"The parameter '{nameof(captureDefinition)}' cannot be empty.");
            }

            var captureDefinitionElements = captureDefinition.Split('§');

            if (captureDefinitionElements.Length <= 1)
            {
                throw new FormatException(String.Concat($"The parameter '{nameof(captureDefinition)}' must have at least two elements separated by '§'. (",
                                                        captureDefinition, ")"));
            }

            // The capture type catalogue is resolved from the IoC container and loaded before any
            // lookup.
            var allCaptureTypesList = await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAssistantsCaptureTypesList>>().LoadAndGetInstanceAsync();

            string defaultCaptureType = "";
            List<AssistantCaptureType> assistantCaptureTypes = new List<AssistantCaptureType>();

            // Starts at 1 because element 0 holds the title.
            for (int i = 1; i < captureDefinitionElements.Length; i++)
            {
                string captureDefinitionElement = captureDefinitionElements[i];

                if (_captureDefinitionsRegex.IsMatch(captureDefinitionElement))
                {
                    // On a full match, Replace returns only the group, so "ID0=X" gives index "0"
                    // and id "X".
                    string captureDefinitionDocIndex = _captureDefinitionsRegex.Replace(captureDefinitionElement, _captureDefinitionRegexDocIndexReplace);
                    string captureDefinitionDocId = _captureDefinitionsRegex.Replace(captureDefinitionElement, _captureDefinitionRegexDocIdReplace);

                    // Ids with no known capture type are skipped silently.
                    AssistantCaptureType captureType = await allCaptureTypesList.GetCaptureTypeAsync(captureDefinitionDocId);

                    if (captureType != null)
                    {
                        // Index 0 sets the default id. Only types handled from that element onward
                        // can be flagged, since defaultCaptureType is empty until then. The
                        // comparison uses the type's Capture value, ignoring case.
                        if (Convert.ToInt32(captureDefinitionDocIndex.Trim()) == 0)
                        {
                            defaultCaptureType = captureDefinitionDocId;
                        }

                        if (captureType.Capture.ToLower() == defaultCaptureType.ToLower())
                        {
                            captureType.Default = true;
                        }
                        assistantCaptureTypes.Add(captureType);
                    }
                }
            }

            // The option list may be empty if no element matched a known type.
            return new AssistantCapture(assistantCapture, documentCaptureId, Regex.Replace(captureDefinitionElements[0], _captureDefinitionTitleRegex, "", RegexOptions.IgnoreCase), assistantCaptureTypes, isOptional);
        }

        /// <summary>
        /// Valida que la <paramref name="serviceA"/> y la <paramref name="serviceB"/> sean compatibles entre sí
        /// en cuanto al <see cref="AssistantActionEnum"/> contenido en sus asistentes asociados.
        /// </summary>
        /// <param name="serviceA">La potencial expedición A a partir de la cual extraer el <see cref="ServiceEntity.Assistant"/>.</param>
        /// <param name="serviceB">La potencial expedición B a partir de la cual extraer el <see cref="ServiceEntity.Assistant"/>.</param>
        /// <returns><c>true</c> si las expediciones son compatibles, <c>false</c> en otro caso.</returns>
        public static async Task<bool> ValidateAssistantsCompatibilityAsync(ServiceEntity serviceA, ServiceEntity serviceB)
        {
            // Equal assistant ids are compatible without any lookup.
            if (serviceA.Assistant == serviceB.Assistant)
            {
                return true;
            }

            var allAssistants = await AllAssistants.Instance;
            var assistantA = await allAssistants.GetAsync(serviceA.Assistant);
            var assistantB = await allAssistants.GetAsync(serviceB.Assistant);

            // A missing assistant on either side makes the pair incompatible.
            if (assistantA is null || assistantB is null)
            {
                return false;
            }

            // Only service A's type selects the rule: for a delivery, both assistants must be
            // DELIVER or DELIVER_PICK; otherwise both must be PICK or DELIVER_PICK.
            if (serviceA.IsDeliveryType())
            {
                return (assistantA.Action is AssistantActionEnum.DELIVER_PICK or AssistantActionEnum.DELIVER) &&
                    (assistantB.Action is AssistantActionEnum.DELIVER_PICK or AssistantActionEnum.DELIVER);
            }
            else
            {
                return (assistantA.Action is AssistantActionEnum.DELIVER_PICK or AssistantActionEnum.PICK) &&
                    (assistantB.Action is AssistantActionEnum.DELIVER_PICK or AssistantActionEnum.PICK);
            }
        }
        #endregion
    }
}
