/*
 * Finds every concrete BaseCaptureEngine subclass in the PelviDor.Mobile.Business.Logic assembly
 * by reflection, builds one instance of each, and keys it by its AssistantCaptureApp. The static
 * constructor builds the instances once, and they are then shared. Callbacks stored by
 * CaptureAsync therefore belong to the most recent caller of that engine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines
{
    public static class CaptureEngineFactory
    {
        #region Fields

        private static Dictionary<AssistantCaptureAppEnum, BaseCaptureEngine> _captureEngines;

        #endregion

        #region Constructor

        static CaptureEngineFactory()
        {
            _captureEngines = new Dictionary<AssistantCaptureAppEnum, BaseCaptureEngine>();

            var assembly = Assembly.Load(new AssemblyName("PelviDor.Mobile.Business.Logic"));

            var baseCaptureEngineTypeInfo = typeof(BaseCaptureEngine).GetTypeInfo();

            var captureEnginesTypesInfos = assembly.DefinedTypes.Where(type => baseCaptureEngineTypeInfo.IsAssignableFrom(type) && !type.IsAbstract);

            foreach (var typeInfo in captureEnginesTypesInfos)
            {
                // Invokes the first declared constructor with no arguments; if two engines report
                // the same app, the one enumerated later replaces the earlier one.
                var captureEngine = (BaseCaptureEngine)typeInfo.DeclaredConstructors.First().Invoke(null);
                _captureEngines[captureEngine.AssistantCaptureApp] = captureEngine;
            }
        }

        #endregion

        public static BaseCaptureEngine GetCaptureEngine(AssistantCaptureAppEnum captureApp)
        {
            // An app with no registered engine falls back to the engine registered for NONE.
            if (!_captureEngines.ContainsKey(captureApp))
            {
                return _captureEngines[AssistantCaptureAppEnum.NONE];
            }
            else
            {
                return _captureEngines[captureApp];
            }
        }
    }
}
