using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes
{
    /// <summary>
    /// Extra-route screen whose stops are platforms picked from a list. It uses stop type 1 and
    /// allows up to 9 entries.
    /// </summary>
    public class ExtraRoutePlatformViewModel : ExtraRouteBaseViewModel
    {
        #region Propiedades
        public override string PageTitle => TextSource.GetText("Label_Title_ExtraRoute");

        public override int StopType => 1;

        /// <summary>
        /// Máximo número de NPs que se pueden añadir a la lista
        /// </summary>
        public override int MaxNEWPLATFORMS => 9;

        #endregion #Propiedades

        #region Constructores
        public ExtraRoutePlatformViewModel(IServicesFacade servicesFacade, IPlatformsList platformsList, IExtraRouteProviderBackupService extraRouteProviderBackupService) :
            base(servicesFacade, platformsList, extraRouteProviderBackupService)
        {
            SubTitle = TextSource.GetText("Label_Item_Route");
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Obtiene el código de la ruta para enviar a SAP. EJ: D617602
        /// De momento lo estamos haciendo formato rígido D + XX(Número usuario) y XXX (3 etiquetas de 2 dígitos, con ceros delante de plataformas de un sólo dígito )
        /// </summary>
        public override string GetRouteCode()
        {
            StringBuilder routeCode = new StringBuilder();
            routeCode.Append($"D{$"{CurrentUserPlatform.Id:00}"}");

            // The spinner's prompt (no Code) and any platform whose Code contains the
            // empty-placeholder text, minus its last three characters, are skipped. Remaining ids are de-duplicated and kept in list order.
            List<int> platformIds = NewPlatforms.Where(a => a.SelectedPlatform?.Code != null && !a.SelectedPlatform.Code.Contains(TextSource.GetText("Label_Item_PlatformEmpty").Substring(0, TextSource.GetText("Label_Item_PlatformEmpty").Length - 3))).SafeSelect(a => a.SelectedPlatform.Id).Distinct().ToList();

            foreach (int platformCode in platformIds)
            {
                //Sólo se incluirán plataformas distintas a la de usuario
                if ($"{platformCode:00}" != $"{CurrentUserPlatform.Id:00}")
                {
                    routeCode.Append($"{platformCode:00}");
                }
            }

            return routeCode.ToString();
        }


        /// <summary>
        /// Obtiene la descripción de la ruta excedente
        /// El formato de AA-BB-CC, donde cada carácter es la aplanta. Si aplanta repetida solo se añade una vez. 
        /// Siempre se añadirá primero la aplanta de usuario.
        /// </summary>
        /// <returns>String con la descripción de la ruta</returns>
        public override string GetRouteDescription()
        {
            List<string> planifications = new List<string>();
            planifications.Add(CurrentUserPlatform.ShortName);

            foreach (var item in NewPlatforms)
            {
                if (item.SelectedPlatform?.Code != null &&
                    !item.SelectedPlatform.Code.Contains(TextSource.GetText("Label_Item_PlatformEmpty")) &&
                    !planifications.Contains(item.SelectedPlatform.ShortName))
                {
                    planifications.Add(item.SelectedPlatform.ShortName);
                }
            }

            var descriptionBuilder = new StringBuilder();

            int count = 0;
            foreach (var p in planifications)
            {
                if (count != 0)
                {
                    descriptionBuilder.Append("-");
                }

                descriptionBuilder.Append(p);
                count++;
            }

            return descriptionBuilder.ToString();
        }

        /// <summary>
        /// Obtiene un JSON con una lista de los códigos y su hora.
        /// </summary>
        /// <returns></returns>
        public override string GetNewPlatformsSerialized()
        {
            var result = NewPlatforms.Where(pl => pl.SelectedPlatform != null && !String.IsNullOrEmpty(pl.SelectedPlatform.Code) && !pl.SelectedPlatform.Code.Contains(TextSource.GetText("Label_Item_PlatformEmpty")))
                .Select(x => new KeyValuePair<string, DateTime>(x.SelectedPlatform.Code, x.Time)).ToList();

            return JsonConverter.SerializeObject(result);
        }


        /// <summary>
        /// Comprueba que se cumplen las condiciones mínimas para poder finalizar el proceso
        /// - Ruta válida.
        /// - Longitud mínima de lista de centros.
        /// </summary>
        /// <returns> true si se cumplen las condiciones mínimas, si no false</returns>
        public override bool VerifyIfCanAdvance()
        {
            // Only the first entry is checked: it must hold a real platform, not the placeholder
            // or the spinner's prompt (no Code), for the route to be accepted.
            return !String.IsNullOrWhiteSpace(RouteDescription) && RouteDescription != RouteDescriptionEmptyInfo && NewPlatforms.SafeCount() > 0 && NewPlatforms[0].SelectedPlatform?.Code != null && !NewPlatforms[0].SelectedPlatform.Code.Contains(TextSource.GetText("Label_Item_PlatformEmpty"));
        }

        #endregion Metodos

    }
}
