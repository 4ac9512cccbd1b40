/*
 * Sends one mail asynchronously through an SmtpClient built from the configured host and port with
 * SSL. The caller's callback is stored against that client in receivers. When sending finishes,
 * the completion is posted through an AsyncOperation, and SmtpServer_SendCompleted then looks up
 * the callback by client, invokes it and removes the entry.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System;
using UnityEngine;
using System.ComponentModel;

public class SendMail
{
    static Dictionary<SmtpClient,Action<bool>> receivers = new Dictionary<SmtpClient, Action<bool>>();

    public static void Send(string pContactMail, string pSubject, string pBody, Action<bool> whenSendFunc)
    {
        Debug.Log("Try send mail");

        MailMessage mail = new MailMessage();
        String from = "table@mailer.example";
        mail.From = new MailAddress(from);
        mail.To.Add(pContactMail);
        mail.Subject = pSubject;
        mail.Body = pBody;

        SmtpClient SmtpServer = new SmtpClient(ConfigurationManager.GetSmtpHost());
        SmtpServer.Port = ConfigurationManager.GetSmtpPort();
        SmtpServer.Credentials = new System.Net.NetworkCredential(from, "SMTP_PASSWORD");
        SmtpServer.EnableSsl = true;
        // Comme le SmtpClient de Mono (Unity) : la fin d'envoi revient au thread appelant par son SynchronizationContext
        System.ComponentModel.AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
        SmtpServer.SendCompleted += (sender, e) => operation.PostOperationCompleted(state => SmtpServer_SendCompleted(sender, e), null);
        SmtpServer.SendAsync(mail,null);
        // The key is the same client instance that arrives later as sender, which is how the
        // handler finds this callback.
        receivers.Add(SmtpServer, whenSendFunc);
    }

    private static void SmtpServer_SendCompleted(object sender, AsyncCompletedEventArgs e)
    {
        SmtpClient cli = sender as SmtpClient;
        Debug.Log(e.Error);
        // The argument is true when sending failed and false on success. Removing the entry keeps
        // the dictionary from holding finished clients.
        receivers[cli](e.Error != null);
        receivers.Remove(cli);

    }
}
