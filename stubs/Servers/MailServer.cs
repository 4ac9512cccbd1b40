// Stand-in for the office's SMTP relay (smtp.ionos.fr in the kiosk's code): an SMTP server on 127.0.0.1 offering STARTTLS
// (a self-signed 127.0.0.1 certificate made at start, saved in its folder) and AUTH LOGIN (any credentials), which saves
// each message it accepts as mails/<n>.eml in its folder: the envelope, then the data as the client sent it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

public class MailServer : IDisposable
{
    readonly TcpListener mListener;
    readonly X509Certificate2 mCertificate;

    public string Folder { get; }
    public int Port { get; }

    public MailServer(string pFolder, int pPort)
    {
        Folder = Path.GetFullPath(pFolder);
        Port = pPort;
        Directory.CreateDirectory(Path.Combine(Folder, "mails"));
        using (RSA lKey = RSA.Create(2048))
        {
            CertificateRequest lRequest = new CertificateRequest("CN=127.0.0.1", lKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder lNames = new SubjectAlternativeNameBuilder();
            lNames.AddIpAddress(IPAddress.Loopback);
            lRequest.CertificateExtensions.Add(lNames.Build());
            mCertificate = lRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }
        File.WriteAllText(Path.Combine(Folder, "mailserver.crt"), mCertificate.ExportCertificatePem());
        mListener = new TcpListener(IPAddress.Loopback, pPort);
        mListener.Start();
        Task.Run(Loop);
    }

    async Task Loop()
    {
        while (true)
        {
            TcpClient lClient;
            try { lClient = await mListener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() =>
            {
                try { Session(lClient.GetStream()); }
                catch (IOException) { } // client parti sans QUIT
                catch (Exception e) { Console.Error.WriteLine("MailServer: " + e.Message); }
                finally { lClient.Dispose(); }
            });
        }
    }

    // Une session SMTP : EHLO, STARTTLS, AUTH LOGIN, MAIL FROM, RCPT TO, DATA, QUIT.
    void Session(Stream pStream)
    {
        Stream lStream = pStream;
        string lFrom = null;
        List<string> lTo = new List<string>();
        Send(lStream, "220 127.0.0.1 ESMTP");
        for (string lLine = ReadLine(lStream); lLine != null; lLine = ReadLine(lStream))
        {
            string[] lWords = lLine.Split(' ');
            switch (lWords[0].ToUpperInvariant())
            {
                case "EHLO":
                case "HELO":
                    Send(lStream, lStream is SslStream ? "250-127.0.0.1\r\n250 AUTH LOGIN" : "250-127.0.0.1\r\n250-STARTTLS\r\n250 AUTH LOGIN");
                    break;
                // The sender and recipients given before STARTTLS are kept after the handshake,
                // whereas SMTP discards that state once TLS starts and awaits a fresh EHLO.
                case "STARTTLS":
                    Send(lStream, "220 Ready to start TLS");
                    SslStream lSsl = new SslStream(lStream);
                    lSsl.AuthenticateAsServer(mCertificate);
                    lStream = lSsl;
                    break;
                // Any mechanism named after AUTH gets the LOGIN prompts, so AUTH PLAIN with its
                // credentials on the line is still asked for a password, whereas an SMTP server
                // answers it at once.
                case "AUTH":
                    if (lWords.Length < 3)
                    {
                        Send(lStream, "334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Username:")));
                        ReadLine(lStream);
                    }
                    Send(lStream, "334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes("Password:")));
                    ReadLine(lStream);
                    Send(lStream, "235 Authentication successful");
                    break;
                case "MAIL":
                    lFrom = Address(lLine);
                    lTo.Clear();
                    Send(lStream, "250 OK");
                    break;
                // RCPT is accepted even before MAIL, and DATA even with no recipient, where SMTP
                // refuses such commands as out of sequence.
                case "RCPT":
                    lTo.Add(Address(lLine));
                    Send(lStream, "250 OK");
                    break;
                case "DATA":
                    Send(lStream, "354 End data with <CR><LF>.<CR><LF>");
                    StringBuilder lMail = new StringBuilder("X-Envelope-From: " + lFrom + "\r\nX-Envelope-To: " + string.Join(", ", lTo) + "\r\n");
                    for (string lData = ReadLine(lStream); lData != null && lData != "."; lData = ReadLine(lStream))
                        lMail.Append(lData.StartsWith(".") ? lData.Substring(1) : lData).Append("\r\n");
                    Send(lStream, "250 OK: queued as " + Save(lMail.ToString()));
                    break;
                // RSET only replies 250 here and keeps the sender and recipients, whereas in SMTP
                // it clears them.
                case "RSET":
                case "NOOP":
                    Send(lStream, "250 OK");
                    break;
                case "QUIT":
                    Send(lStream, "221 Bye");
                    return;
                default:
                    Send(lStream, "502 Command not implemented");
                    break;
            }
        }
    }

    // L'adresse entre chevrons de « MAIL FROM:<a@b> » ou « RCPT TO:<a@b> ».
    static string Address(string pLine)
    {
        int lStart = pLine.IndexOf('<') + 1, lEnd = pLine.IndexOf('>');
        return lStart > 0 && lEnd >= lStart ? pLine.Substring(lStart, lEnd - lStart) : pLine.Substring(pLine.IndexOf(':') + 1).Trim();
    }

    string Save(string pMail)
    {
        lock (mListener)
        {
            string lFolder = Path.Combine(Folder, "mails");
            int lNumber = Directory.GetFiles(lFolder, "*.eml").Length + 1;
            File.WriteAllText(Path.Combine(lFolder, lNumber + ".eml"), pMail);
            return lNumber.ToString();
        }
    }

    static void Send(Stream pStream, string pReply)
    {
        byte[] lBytes = Encoding.ASCII.GetBytes(pReply + "\r\n");
        pStream.Write(lBytes, 0, lBytes.Length);
        pStream.Flush();
    }

    // Une ligne sans son CRLF, lue octet par octet (rien n'est lu d'avance avant la poignée de main TLS) ; null en fin de flux.
    static string ReadLine(Stream pStream)
    {
        MemoryStream lLine = new MemoryStream();
        for (int b = pStream.ReadByte(); b != '\n'; b = pStream.ReadByte())
        {
            if (b < 0)
                return lLine.Length > 0 ? Encoding.UTF8.GetString(lLine.ToArray()) : null;
            if (b != '\r')
                lLine.WriteByte((byte)b);
        }
        return Encoding.UTF8.GetString(lLine.ToArray());
    }

    public static string DefaultFolder() => Path.GetDirectoryName(Source());

    static string Source([CallerFilePath] string pSource = "") => pSource;

    public void Dispose() => mListener.Stop();
}
