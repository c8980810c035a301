/*
 * Checks two behaviours of ContextualMenuViewModel through a small screen of its own. After
 * Initialize, the screen's two provided options, with the advance option's activity tied to its
 * notes, become the application context's current options and tag. Destroying the view removes the
 * tag and the current view model. The second test checks that a DependsOn property is raised when
 * its source property changes. Each test resets the container first, because the tests share Mvx's
 * container.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using MvvmCross;
using Xunit;

namespace Core.Tests
{
    public class ContextualMenuTests
    {
        /// <summary>
        /// A screen like the app's: provides two options, the advance one active only with notes.
        /// </summary>
        private sealed class NotesViewModel : ContextualMenuViewModel
        {
            private string _notes;

            public string Notes
            {
                get => _notes;
                set => SetProperty(ref _notes, value);
            }

            /// <summary>
            /// With this attribute, setting Notes also raises HasNotes. The second test checks
            /// that.
            /// </summary>
            [DependsOn(nameof(Notes))]
            public bool HasNotes => !string.IsNullOrEmpty(Notes);

            /// <summary>
            /// The tag this screen adds to the application context. It is valid while the view
            /// lives and is no longer valid after ViewDestroy.
            /// </summary>
            protected override IEnumerable<string> ContextTags => new[] { CommonConstants.TAG_MULTIPAGE };

            protected override IList<IOption> CreateProvidedContextCommands()
            {
                // The base options come first, so the two added here follow them in order.
                var options = base.CreateProvidedContextCommands();
                options.Add(new Option(new OptionBase("MENUITEMID_ADVANCE", "Common_Continue"), "Continue", ProcessOptionCommand, true));
                options.Add(new Option(new OptionBase("MENUITEMID_EXIT", "Label_MenuItem_Common_Exit"), "Exit", ProcessOptionCommand));
                return options;
            }

            public override void UpdateAvailableContextCommands()
            {
                base.UpdateAvailableContextCommands();
                // Notes is null until set, so the advance option starts inactive, as the first
                // test asserts.
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.IsActive = HasNotes);
                // Names an id that is not among the options created above.
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_UNKNOWN", o => o.IsActive = false);
            }
        }

        [Fact]
        public async Task Initialize_PutsTheProvidedOptionsInTheApplicationContext_UntilTheViewGoes()
        {
            // Starts from an empty container, then lets Application register its services,
            // including the context service resolved next.
            TestContainer.Reset();
            new Application().Initialize();
            var context = Mvx.IoCProvider.Resolve<IApplicationContextService>();
            var viewModel = new NotesViewModel();

            await viewModel.Initialize();

            Assert.Equal(new[] { "MENUITEMID_ADVANCE", "MENUITEMID_EXIT" }, new[] { viewModel.AvailableContextCommands[0].Id, viewModel.AvailableContextCommands[1].Id });
            Assert.False(viewModel.AvailableContextCommands[0].IsActive);
            // The context holds the view model's own list, not a copy.
            Assert.Same(viewModel.AvailableContextCommands, context.CurrentOptions);
            Assert.True(context.ValidateTag(CommonConstants.TAG_MULTIPAGE));

            viewModel.ViewDestroy(true);

            Assert.False(context.ValidateTag(CommonConstants.TAG_MULTIPAGE));
            Assert.Null(context.CurrentViewModel);
        }

        [Fact]
        public void DependsOn_RaisesTheDependentPropertyWhenItsSourceChanges()
        {
            TestContainer.Reset();
            var viewModel = new NotesViewModel();
            var raised = new List<string>();
            // Raises PropertyChanged directly on the test thread instead of through a UI-thread
            // dispatcher, so the handler has run by the time the assert runs.
            viewModel.ShouldAlwaysRaiseInpcOnUserInterfaceThread(false);
            viewModel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            viewModel.Notes = "Left at the door";

            Assert.Contains(nameof(NotesViewModel.HasNotes), raised);
        }
    }
}
