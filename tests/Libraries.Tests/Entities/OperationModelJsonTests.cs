/*
 * Checks the JSON shape that operation models take when serialized through a contract resolver
 * built from the model itself. Each test fills a MobileOperationAddIssueModel or
 * MobileOperationMarkTransitModel, sends it through Serialize and inspects the resulting JObject
 * by property name. The cases cover event values lifted to the top, Notes pulled out of anomaly
 * values, a repeated send, and a transit generated from an affected service.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using Xunit;

namespace Libraries.Tests.Entities
{
    /// <summary>
    /// The operation models go to the server as camelCase JSON shaped by their contract resolvers.
    /// </summary>
    public class OperationModelJsonTests
    {
        /// <summary>
        /// A new resolver is built from the model on every call, so the output can depend on that
        /// model's StateType and flags. Parsing into a JObject lets tests detect absent properties,
        /// since Property returns null for them.
        /// </summary>
        private static JObject Serialize(IAnomaliesModel model)
        {
            return JObject.Parse(JsonConvert.SerializeObject(model, new JsonSerializerSettings
            {
                ContractResolver = new AnomaliesModelContractResolver(model)
            }));
        }

        [Fact]
        public void EventValuesBecomeFieldsAndVolumesStayOnTheDevice()
        {
            var model = new MobileOperationAddIssueModel
            {
                ServiceNumber = "S1",
                StateType = "E",
                Volumes = new byte[] { 1 },
                AnomalyValues = new Dictionary<string, object> { { "Reason", "X" } }
            };

            var json = Serialize(model);

            Assert.Equal("S1", (string)json["serviceNumber"]);
            // Declared properties come out camelCase, but dictionary keys such as "Reason" keep
            // their own casing at the top level.
            Assert.Equal("X", (string)json["Reason"]);
            Assert.Null(json.Property("anomalyValues"));
            Assert.Null(json.Property("volumes"));
        }

        [Fact]
        public void AnomalyKeepsItsValuesButNotesGoesToTheTop()
        {
            var model = new MobileOperationAddIssueModel
            {
                StateType = "A",
                AnomalyValues = new Dictionary<string, object> { { "Notes", "n" }, { "Reason", "X" } }
            };

            var json = Serialize(model);

            Assert.Equal("n", (string)json["Notes"]);
            Assert.Equal("X", (string)json["anomalyValues"]["Reason"]);
            // Notes must appear once, at the top, and not also inside anomalyValues.
            Assert.Null(((JObject)json["anomalyValues"]).Property("Notes"));
        }

        [Fact]
        public void AnAnomalySentAgainStillSendsItsNotes()
        {
            var model = new MobileOperationAddIssueModel
            {
                StateType = "A",
                AnomalyValues = new Dictionary<string, object> { { "Notes", "n" }, { "Reason", "X" } }
            };

            // The first result is discarded. The second must still carry Notes at the top, so
            // serializing must leave the model's values intact for another send.
            Serialize(model);
            var json = Serialize(model);

            Assert.Equal("n", (string)json["Notes"]);
            Assert.Null(((JObject)json["anomalyValues"]).Property("Notes"));
        }

        [Fact]
        public void TransitFromAnAffectedServiceSendsNoAnomalyDetails()
        {
            var model = new MobileOperationMarkTransitModel
            {
                StateType = "A",
                GeneratedFromAffectedService = true,
                ImagesFileNames = new List<string> { "p.jpg" },
                AnomalyValues = new Dictionary<string, object> { { "Reason", "X" } }
            };

            var json = Serialize(model);

            // GeneratedFromAffectedService drops all three properties even though StateType is "A"
            // and values and images are set.
            Assert.Null(json.Property("anomalyValues"));
            Assert.Null(json.Property("generatedFromAffectedService"));
            Assert.Null(json.Property("imagesFileNames"));
        }
    }
}
