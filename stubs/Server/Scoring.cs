// Stands in for the reading-level scoring service that the app's `WebProvider.cs` calls (`authToken`,
// `api/score/form/id/standard`, `api/score/form/id/bayes`), under `/scoring/` on this server.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Calrorio.Server
{
    public sealed partial class StandInServer
    {
        /// <summary>Every call, authentication and scoring, is refused (401) unless a test sets this.</summary>
        public static bool ScoringAccepts;

        /// <summary>The stand-in's forms: the mean measure of their items and how many items they hold.</summary>
        static readonly Dictionary<string, (int measure, int items)> forms = new()
        {
            ["L2774"] = (300, 8), ["L2777"] = (500, 8), ["L2780"] = (700, 8), ["L2801"] = (900, 8)
        };
        readonly Dictionary<string, DateTime> scoringTokens = new Dictionary<string, DateTime>();

        /// <summary>Ability from the share answered right around the form's measure, with the uncertainty of that share.</summary>
        static (int ability, int uncertainty) Standard(int measure, int items, int correct)
        {
            double right = correct + 0.5, wrong = items - correct + 0.5;
            return (measure + (int)Math.Round(100 * Math.Log(right / wrong)), (int)Math.Round(100 * Math.Sqrt((items + 1) / (right * wrong))));
        }

        void MapScoring()
        {
            app.MapPost("/scoring/authToken", (HttpContext ctx) =>
            {
                if (!ScoringAccepts) return Json(new { message = "client not authorized", exceptionType = "Unauthorized", additionalInfo = "" }, 401);
                string token = Guid.NewGuid().ToString("N");
                const int expiresIn = 3600;
                lock (scoringTokens) scoringTokens[token] = DateTime.UtcNow.AddSeconds(expiresIn);
                return Json(new { accessToken = token, expiresIn });
            });
            // Standard: the form and number correct alone. Bayes: that result weighed with the prior,
            // whose uncertainty grows by a point a day since it was measured.
            foreach (var kind in new[] { "standard", "bayes" })
                Map("POST", "/scoring/api/score/form/id/" + kind, false, call =>
                {
                    bool known;
                    lock (scoringTokens) known = scoringTokens.TryGetValue(call.Token, out var expires) && expires > DateTime.UtcNow;
                    if (!ScoringAccepts || !known) return Error(401, "refused, or token unknown, missing or expired");
                    if (call.Str("formId") is not string id || !forms.TryGetValue(id, out var form)) return Error(400, "unknown form");
                    int correct = (int?)call.Body["numberCorrect"] ?? -1;
                    if (correct < 0 || correct > form.items) return Error(400, "numberCorrect out of range");
                    var (ability, uncertainty) = Standard(form.measure, form.items, correct);
                    if (kind == "bayes")
                    {
                        double prior = Math.Pow((int?)call.Body["priorUncertainty"] ?? 0, 2) + Math.Pow((int?)call.Body["elapsedDays"] ?? 0, 2);
                        double weightPrior = 1 / Math.Max(prior, 1), weightNow = 1.0 / (uncertainty * uncertainty);
                        ability = (int)Math.Round((((int?)call.Body["priorAbility"] ?? 0) * weightPrior + ability * weightNow) / (weightPrior + weightNow));
                        uncertainty = (int)Math.Round(1 / Math.Sqrt(weightPrior + weightNow));
                    }
                    return Json(new { ability, uncertainty, framework = call.Str("framework"), apiVersion = "1" });
                });
        }
    }
}
