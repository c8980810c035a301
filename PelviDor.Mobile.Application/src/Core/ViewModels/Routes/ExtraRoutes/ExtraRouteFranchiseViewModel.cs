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
    /// Extra-route screen whose stops are franchises, identified by free-text franchise codes. It
    /// uses stop type 2 and allows at most 2 entries.
    /// </summary>
    public class ExtraRouteFranchiseViewModel : ExtraRouteBaseViewModel
    {
        #region Propiedades

        public override string PageTitle => TextSource.GetText("Label_Title_ExtraRoute");

        public override int StopType => 2;

        /// <summary>
        /// Máximo número de NPs que se pueden añadir a la lista
        /// </summary>
        public override int MaxNEWPLATFORMS => 2;

        #endregion #Propiedades

        #region Constructores
        public ExtraRouteFranchiseViewModel(IServicesFacade servicesFacade, IPlatformsList platformsList, IExtraRouteProviderBackupService extraRouteProviderBackupService) :
            base(servicesFacade, platformsList, extraRouteProviderBackupService)
        {
            SubTitle = TextSource.GetText("Label_Item_Route");
        }
        #endregion
        #region Metodos

        /// <summary>
        /// Obtiene el código de la ruta para enviar a SAP. EJ: D61F02
        /// De momento lo estamos haciendo formato rígido D + XX(Número usuario) y FXX (Número de plataformas)
        /// </summary>
        public override string GetRouteCode()
        {
            StringBuilder routeCode = new StringBuilder();
            // Starts with D and the user platform id padded to two digits, e.g. id 6 gives "D06".
            routeCode.Append($"D{$"{CurrentUserPlatform.Id:00}"}");
            // A code that is no number (letters typed or scanned) has no number to add and is left out.
            List<string> franchiseCodes = NewPlatforms.Where(a => int.TryParse(a.FranchiseCode, out _)).SafeSelect(a => a.FranchiseCode).Distinct().ToList();

            foreach (string franchiseCode in franchiseCodes)
            {
                //Sólo se incluirán plataformas distintas a la de usuario
                if ($"{Convert.ToInt32(franchiseCode):00}" != $"{CurrentUserPlatform.Id:00}")
                {
                    // Each remaining franchise adds F plus the number padded to two digits. With
                    // id 61 and codes "2" and "61", the result is "D61F02".
                    routeCode.Append($"F{$"{Convert.ToInt32(franchiseCode):00}"}");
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
                if (int.TryParse(item.FranchiseCode, out _))
                {
                    // Franchise numbers are normalised through int, so "00012" and "12" count as
                    // one entry. They are compared against the user platform ShortName, not its
                    // id.
                    if (!planifications.Contains(Convert.ToInt32(item.FranchiseCode).ToString()))
                    {
                        planifications.Add(Convert.ToInt32(item.FranchiseCode).ToString());
                    }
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
            // Only 5-character codes are serialized, each as a {Key: code, Value: time} pair.
            var result = NewPlatforms.Where(pl => !String.IsNullOrEmpty(pl.FranchiseCode) && pl.FranchiseCode.Length == 5)
                .Select(x => new KeyValuePair<string, DateTime>(x.FranchiseCode, x.Time)).ToList();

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
            if (!String.IsNullOrWhiteSpace(RouteDescription) && RouteDescription != RouteDescriptionEmptyInfo && NewPlatforms.SafeCount() > 0)
            {
                // Requires at least one 5-character code. A null FranchiseCode in any entry
                // checked before a match throws here.
                return NewPlatforms.Any(a => a.FranchiseCode.Length == 5);
            }

            return false;
        }

        #endregion Metodos
    }
}
