/*
 * Builds one mail message from plain strings and sends it at once through the named SMTP server;
 * nothing is kept between calls.
 */
using System.Net.Mail;

namespace Shared.Net
{
    public class Mailer
    {
        /// <summary>
        /// Sends one message; cc and bcc may be empty, attachments (file paths) null.
        /// </summary>
        public static void sendMessage(string smtpServer, string from, string to, string cc, string bcc, string subject, string body, string[] attachments, bool isHtml)
        {
            MailMessage message = new MailMessage(from, to, subject, body);
            message.IsBodyHtml = isHtml;
            // A null or empty cc or bcc is skipped, so only given addresses are added.
            if (!string.IsNullOrEmpty(cc))
                message.CC.Add(cc);
            if (!string.IsNullOrEmpty(bcc))
                message.Bcc.Add(bcc);
            // A null attachment list counts as empty.
            foreach (string attachment in attachments ?? new string[0])
                message.Attachments.Add(new Attachment(attachment));
            new SmtpClient(smtpServer).Send(message);
        }
    }
}
