/*
 * Opens the device mail client through Application.OpenURL with a mailto link for a general
 * contact message, an error report, or a report about a puzzle clue. Each body is any extra text
 * wrapped in a diagnostic block from PrepareEmailBody, covering time, version, player, device,
 * language and DNA flags. It is then percent-encoded with Uri.EscapeUriString. The word-report
 * variants also encode "&" and "?", which that method leaves as they are, and they log the chosen
 * reason index to analytics before opening the link.
 */
using System;
using System.Text;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.Util.Device;
using UnityEngine;
using Velrolia.CodyCross.Util.Localizable;

namespace Velrolia.CodyCross.Service
{
    class EmailService
    {
        /// <summary>
        /// Contact messages and word reports go to different recipients.
        /// </summary>
        const string CONTACT_EMAIL = "contact@mailer.example";
        const string REPORTWORD_EMAIL = "wordreport@mailer.example";

        /// <summary>
        /// The body carries only the diagnostic block, leaving the space above it for the user's
        /// text.
        /// </summary>
        public static void SendContactEmail()
        {
            string subject = Uri.EscapeUriString(Localizable.GetTranslation("subject_email"));
            string body = Uri.EscapeUriString(PrepareEmailBody("").ToString());
            SendEmail(subject, body, CONTACT_EMAIL);
        }

        /// <summary>
        /// The error code is followed by "y" or "n" for connectivity, e.g. code 12 with internet
        /// gives "Error code: 12y". Here "&amp;" and "?" are not re-encoded.
        /// </summary>
        public static void SendErrorContactEmail(int errorCode, bool hasInternet)
        {
            string subject = Uri.EscapeUriString(Localizable.GetTranslation("subject_email"));
            string body = Uri.EscapeUriString(PrepareEmailBody("Error code: " + errorCode + (hasInternet ? "y" : "n") + "\n").ToString());
            SendEmail(subject, body, CONTACT_EMAIL);
        }

        /// <summary>
        /// Overload for regular puzzles, identified by world, group and phase numbers.
        /// </summary>
        public static void SendWordReportEmail(Cifra cifra, int reasonIdx, string reason, int MundoNumero, int grupoNumero, int faseNumero)
        {
            StringBuilder subject = new StringBuilder();
            subject.Append(Localizable.GetTranslation("subject_email_report_words"));
            subject.Append(" - " + cifra.Dica);
            string subjectEscapeUri = Uri.EscapeUriString(subject.ToString());
            // EscapeUriString keeps "&" and "?", which would end the subject early or start a new
            // mailto field. For example, "Cats & Dogs" becomes "Cats%20&%20Dogs" and then
            // "Cats%20%26%20Dogs".
            subjectEscapeUri = subjectEscapeUri.Replace("&", "%26");
            subjectEscapeUri = subjectEscapeUri.Replace("?", "%3F");


            StringBuilder additionalData = new StringBuilder();
            additionalData.Append("Question: ");
            additionalData.AppendLine(cifra.Dica);
            additionalData.Append("Question Id: ");
            additionalData.Append(cifra.Id);
            additionalData.AppendLine();
            additionalData.Append("Report Type: ");
            additionalData.AppendLine(reason);
            additionalData.Append("Mundo: ");
            additionalData.Append(MundoNumero);
            additionalData.AppendLine();
            additionalData.Append("Grupo: ");
            additionalData.Append(grupoNumero);
            additionalData.AppendLine();
            additionalData.Append("Fase: ");
            additionalData.Append(faseNumero);
            additionalData.AppendLine();

            // The replacements run after escaping; doing them first would let EscapeUriString turn
            // the "%" into "%25".
            string body = Uri.EscapeUriString(PrepareEmailBody(additionalData.ToString()).ToString());
            body = body.Replace("&", "%26");
            body = body.Replace("?", "%3F");
            AnalyticsService.GameplayReportOption(reasonIdx);
            SendEmail(subjectEscapeUri, body, REPORTWORD_EMAIL);

        }

        /// <summary>
        /// Pack overload: same layout, but with its own subject key and the pack name and id in
        /// place of world and group.
        /// </summary>
        public static void SendWordReportEmail(Cifra cifra, int reasonIdx, string reason, string packName, Guid packId, int faseNumero)
        {
            StringBuilder subject = new StringBuilder();
            subject.Append(Localizable.GetTranslation("subject_email_report_words_pack"));
            subject.Append(" - " + cifra.Dica);
            string subjectEscapeUri = Uri.EscapeUriString(subject.ToString());
            subjectEscapeUri = subjectEscapeUri.Replace("&", "%26");
            subjectEscapeUri = subjectEscapeUri.Replace("?", "%3F");

            StringBuilder additionalData = new StringBuilder();
            additionalData.Append("Question: ");
            additionalData.AppendLine(cifra.Dica);
            additionalData.Append("Question Id: ");
            additionalData.Append(cifra.Id);
            additionalData.AppendLine();
            additionalData.Append("Report Type: ");
            additionalData.AppendLine(reason);
            additionalData.Append("Pack Name: ");
            additionalData.Append(packName);
            additionalData.AppendLine();
            additionalData.Append("Pack ID: ");
            additionalData.Append(packId);
            additionalData.AppendLine();
            additionalData.Append("Fase: ");
            additionalData.Append(faseNumero);
            additionalData.AppendLine();

            string body = Uri.EscapeUriString(PrepareEmailBody(additionalData.ToString()).ToString());
            body = body.Replace("&", "%26");
            body = body.Replace("?", "%3F");
            AnalyticsService.GameplayReportOption(reasonIdx);
            SendEmail(subjectEscapeUri, body, REPORTWORD_EMAIL);
        }

        /// <summary>
        /// Expects subject and body already percent-encoded and joins them unchanged into the
        /// mailto query.
        /// </summary>
        private static void SendEmail(string subject, string body, string toEmail)
        {
            string mailUri = "mailto:" + toEmail + "?subject=" + subject + "&body=" + body;
            Application.OpenURL(mailUri);
        }

        /// <summary>
        /// Fields for a missing player, country or DNA record stay empty strings instead of
        /// failing. Player, language and device details are read fresh on every call.
        /// </summary>
        static StringBuilder PrepareEmailBody(string additionalData = "")
        {
            Player player = PlayerService.GetPlayer();
            HistoricoDeIdentificadores historicoDeIdentificadores = PlayerService.GetHistoricoDeIdentificadores();
            HistoricoDeVersoes historicoDeVersoes = PlayerService.GetHistoricoDeVersoes();

            string playerId = string.Empty;
            string connectedToFacebook = string.Empty;
            string country = string.Empty;
            string assinante = string.Empty;
            string buyer = string.Empty;

            if (player != null)
            {
                playerId = player.Id.ToString();
                // "No" when FacebookId is null or empty, otherwise "Yes".
                connectedToFacebook = player.FacebookId == null || player.FacebookId.Equals(string.Empty) ? "No" : "Yes";
            }
            if (CountryService.GetCountry() != null)
                country = CountryService.GetCountry().CountryCode;

            // Each DnaService.Get call opens its own session and reads the stored record again.
            if (DnaService.Get() != null)
            {
                assinante = DnaService.Get().IsAssinante().ToString();
                buyer = DnaService.Get().IsBuyer().ToString();
            }


            StringBuilder body = new StringBuilder();
            // The leading blank lines leave room for the user to type above the marker line.
            body.Append("\n\n");
            body.AppendLine("---Do Not Delete Below This Line!---");
            body.Append("UTC Time: ");
            body.AppendLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            body.Append("Game: ");
            body.AppendLine(Localizable.GetTranslation("subject_email"));
            body.Append("Version: ");
            body.Append(Application.version);
            body.Append(" - ");
            body.AppendLine(DeviceInfo.GetVersionCode().ToString());
            body.Append("PlayerID: ");
            body.AppendLine(playerId);
            body.Append("Connected to Facebook: ");
            body.AppendLine(connectedToFacebook);
            body.Append("Device Language: ");
            body.AppendLine(DeviceInfo.GetLocale().Code);
            body.Append("Language: ");
            body.AppendLine(LanguageService.GetLanguage().Locale);
            body.Append("Country: ");
            body.AppendLine(country);
            body.Append("Dtv: ");
            body.AppendLine(LanguageService.HardModeAvailable() ? "on" : "off");
            body.Append("Hm: ");
            // An unset difficulty, the enum's default value, is reported as "on", the same as
            // HARD.
            body.AppendLine((PlayerService.GetDevice().PuzzleDifficulty == PuzzleDifficulty.HARD || PlayerService.GetDevice().PuzzleDifficulty == default(PuzzleDifficulty) ? "on" : "off"));

            body.Append("Device Type: ");
            body.AppendLine(DeviceInfo.GetDeviceType());
            body.Append("Device Model: ");
            body.AppendLine(DeviceInfo.GetDeviceModel());
            body.Append("Device Model Detail: ");
            body.AppendLine(DeviceInfo.GetDeviceModelDetail());
            body.Append("OS Version: ");
            body.AppendLine(DeviceInfo.GetOSVersion());

            body.Append("DnaS: ");
            body.AppendLine(assinante);
            body.Append("DnaB: ");
            body.AppendLine(buyer);
            body.Append("Historico de Ids: ");
            body.AppendLine(historicoDeIdentificadores.ToString());
            body.Append("Historico de Versoes: ");
            body.AppendLine(historicoDeVersoes.ToString());
            // The caller's extra text is placed inside the markers so it travels with the
            // diagnostics.
            body.Append(additionalData);
            body.AppendLine("---Do Not Delete Above This Line!---");

            return body;
        }

    }
}
