/*
 * Runs a local TCP server that turns XML requests into dialogs and answers with the user's choice.
 * Init loads the XML configuration that sits beside the assembly and parses the listen endpoint.
 * Run starts a listener thread (Process), which accepts each pending connection on its own Worker
 * thread. MakeTransaction reads bytes until the read timeout ends and decodes them with the
 * configured code page. It then parses a request element holding uid, type, data, timeout and
 * adata, and ShowMessage hands it to a Route helper chosen by the type number. Each helper drives
 * the shared DialogViewModel (or a FormPrint) on its own thread while the caller polls DlgResult
 * every 30 ms. The numeric result goes back in a response element unless it is 306. Stop sets a
 * volatile flag that the accept loop and the read loop both check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Timer = System.Timers.Timer;

using DC.PosGui2.Enums;
using DC.PosGui2.Models;
using DC.PosGui2.ViewModels;
using Err = DC.PosGui2.Enums.Errors.Err;


namespace DC.PosGui2
{
    class Core
    {
        #region State System

        /// <summary>
        /// Run accepts only Off, which Init sets after the configuration and endpoint load.
        /// </summary>
        public enum State
        {
            NoInit = 0,
            Off,
            Wait,
            Active,
            Error
        }

        #endregion

        private State _currentState;
        /// <summary>
        /// Read without a lock by the accept loop, ReadSocket and MakeTransaction; only Stop sets
        /// it.
        /// </summary>
        volatile bool _needStops = false;

        private PosGUIModel Configuration;

        public IPEndPoint ListenAddress{ get; private set; }

        /// <summary>
        /// Holds only the most recently started worker; each new connection overwrites it.
        /// </summary>
        private Thread threadWorker;

        private MainViewModel _parentForm; 

        private DialogViewModel _dlg; // форма диалога

        /// <summary>
        /// Built around the same _dlg that every Route helper receives.
        /// </summary>
        public DialogWindow dialogWindow;

        public Err Error{ get; private set; }

        public Core(MainViewModel parentform) : this()
        {
            _parentForm = parentform;
        }

        public Core()
        {
            Error = Err.Init;

            _currentState = State.NoInit;

            _needStops = false;

            _dlg = new DialogViewModel();
            dialogWindow = new DialogWindow(_dlg);
            
        }

        public bool Init()
        {
            // Конфигурационный файл
            var location = Assembly.GetExecutingAssembly().Location;
            // The configuration file has the assembly's folder and base name with an .xml
            // extension, so X.dll is paired with X.xml.
            var xConfigFile = Path.Combine(Path.GetDirectoryName(location), string.Format("{0}.xml", Path.GetFileNameWithoutExtension(location))); // dlls location
            // Load runs first; because of &&, GetAddres reads Configuration only after it has
            // loaded.
            if (Load( xConfigFile) && GetAddres())
            {
                _currentState = State.Off;

                _parentForm.ListenAddress = Configuration.Listen;
                _dlg.SetSettings(Configuration);

            }
            else
            {
                Error = Err.ConfigFile;
                return false;
            }

            // задаем последнюю позицию окна запроса
            if (_parentForm != null && _dlg != null)
            {
                // (-1, -1) marks no saved position, the same marker getDlgLocation produces.
                Point dlgLocation = _parentForm.dlgLoc;
                if((dlgLocation.X != -1) && (dlgLocation.Y != -1))
                {
                    _dlg.TopPos = dlgLocation.Y;
                    _dlg.LeftPos = dlgLocation.X;

                }
            }

            return true;
        }

        /// <summary>
        /// Перевод из формата 127.0.0.1:20002 в адрес
        /// </summary>
        /// <returns></returns>
        private bool GetAddres()
        {
            string[] parts = Configuration.Listen.Split(':');

            IPAddress ipa;
            if (IPAddress.TryParse(parts[0], out ipa))
            {
                try
                {
                    // A missing port (IndexOutOfRange), a non-number or a port out of range throws
                    // here and leaves ListenAddress null.
                    ListenAddress = new IPEndPoint (ipa,Convert.ToInt32(parts[1]));
                }
                 catch{}

                if (ListenAddress == null)
                {
                    return false;
                }

            }

            return ListenAddress != null;
        }

        /// <summary>
        /// Запуск на выполнение
        /// </summary>
        /// <returns></returns>
        public Err Run()
        {
            if (_currentState != State.Off)
            {
                return Err.InvalidRunningState;
            }

            TcpListener listener;
            try
            {
                listener = new TcpListener(ListenAddress);
                listener.Start();

                // запускаем рабочий поток
                Thread threadWork = new Thread(Process);
                threadWork.Start(listener);
                _parentForm.CurrentIcon = IconsType.Listen;
            }
            catch (Exception)
             {
                 // Any failure, including Start on an endpoint already in use, is reported as
                 // WorkingThreadExist.
                 Error = Err.WorkingThreadExist;

                 return Err.WorkingThreadExist;
             }

            Error = Err.Ok;
            return Err.Ok;
        }

        /// <summary>
        /// Рабочий поток
        /// </summary>
        /// <param name="oClient"></param>
        private void Worker(object oClient)
        {
            try
            {
                // The client was accepted by the accept loop. A SocketException ends this worker
                // quietly.
                TcpClient client = oClient as TcpClient;

                MakeTransaction(client);

                // The tray icon goes back to Listen only after the whole transaction, including
                // the dialog, has ended.
                _parentForm.CurrentIcon = IconsType.Listen;
            }
            catch (SocketException) {}
        }

        /// <summary>
        /// Контроллер 
        /// </summary>
        /// <param name="oListener"></param>
        private void Process(object oListener)
        {
            var listener = oListener as TcpListener;
            if (listener != null)
            {
                while (!_needStops)
                {
                    try
                    {
                        // Polls Pending with a 10 ms sleep instead of a blocking AcceptTcpClient,
                        // so the loop notices _needStops.
                        if (listener.Pending())
                        {
                            // The pending connection is accepted here, before the next poll, so
                            // each connection gets exactly one worker.
                            threadWorker = new Thread(Worker);
                            threadWorker.Start(listener.AcceptTcpClient());
                        }
                        else
                        {
                            Thread.Sleep(10);
                        }

                    }
                    catch (Exception ){}

                }

                // The listener is stopped only after the loop ends, so Stop takes effect within
                // about one poll.
                listener.Stop();
            }
        }

        /// <summary>
        /// Сигнал на остановку
        /// </summary>
        /// <returns></returns>
        public Err Stop()
        {
            // Only raises the flag and returns at once; it does not wait for the accept loop or
            // the workers to end.
            _needStops = true;
            return Err.Ok;
        }

        public Point getDlgLocation()
        {
            Point loc = new Point(-1, -1);

            if (_dlg != null)
            {
                // A NaN position becomes -1, the "unset" marker that Init checks before restoring
                // the dialog position.
                loc.X = double.NaN.Equals((double)_dlg.LeftPos)? -1 : _dlg.LeftPos;
                loc.Y = double.NaN.Equals((double)_dlg.TopPos) ? -1 : _dlg.TopPos;
            }

            return loc;
        }

        /// <summary>
        /// Делаем транзакцию
        /// </summary>
        /// <param name="client"></param>
        private void MakeTransaction(TcpClient client)
        {
            // Any dialog still open from an earlier request is stopped before the new request is
            // read.
            if(_dlg!= null) _dlg.Stop();

            if (IsSocketLive(client))
            {

                byte[] datain;
                 // ReadSocket returns only when its timer ends, so the request is handled
                 // ReadTimeoutms after the worker starts reading.
                 if(ReadSocket(client, Configuration.ReadTimeoutms, out datain)  > 0 && !_needStops)
                 {
                      try
                     {
                         // Stays 1 when the XML is not well formed, the request or type is empty,
                         // or data is empty and the type is not 7.
                         Int32 result = 1;
                         string strAddData = null;

                         XmlNode nUid = null;
                         XmlNode nType = null;

                         // Читаем, что пришло и обрабатываем его
                         string strData = Encoding.GetEncoding(Configuration.CodePage).GetString(datain);
                         XmlDocument xDoc = new XmlDocument();
                         // With no resolver, external DTDs and entities are not fetched while the
                         // request is parsed.
                         xDoc.XmlResolver = null;
                         try
                         {
                             xDoc.LoadXml(strData);
                         }
                         catch (XmlException)
                         {
                             // Not well-formed: the document stays empty and the answer is 1.
                         }

                         // request корневой элемент
                         XmlNode xRoot = xDoc.SelectSingleNode(@"request");

                         // Если есть блок request и это не пусто
                         if ((xRoot != null) && (!string.IsNullOrEmpty(xRoot.InnerText)))
                         {
                             // uid
                             nUid = xRoot.SelectSingleNode(@"uid");

                             // type
                             nType = xRoot.SelectSingleNode(@"type");
                             if ((nType != null) && (!string.IsNullOrEmpty(nType.InnerText)))
                             {
                                 // Default timeout is 10 seconds. If the timeout is missing, empty
                                 // or not a number it stays 10.
                                 Int32 nTimeout = 10;

                                 // Сообщение
                                 XmlNode xMessageData = xRoot.SelectSingleNode(@"data");

                                 // Таймаут
                                 XmlNode xTimeoutSec = xRoot.SelectSingleNode(@"timeout");
                                 if ((xTimeoutSec != null) && (!string.IsNullOrEmpty(xTimeoutSec.InnerText)))
                                 {
                                     if (!Int32.TryParse(xTimeoutSec.InnerText, out nTimeout))
                                     {
                                         // TryParse writes 0 to its out value on failure, so the
                                         // default is put back here.
                                         nTimeout = 10;
                                     }
                                 }

                                 // dostavit
                                 if ((xMessageData != null) && (!string.IsNullOrEmpty(xMessageData.InnerText)))
                                 {
                                     // adata goes to the dialog by reference; list and edit
                                     // dialogs replace it with the user's entry, and the other
                                     // types clear it.
                                     XmlNode xAddData = xRoot.SelectSingleNode(@"adata");
                                     if (xAddData != null)
                                     {
                                         strAddData = xAddData.InnerText;
                                     }

                                     result = ShowMessage(nType.InnerText, xMessageData.InnerText, ref strAddData, nTimeout);
                                 }
                                 else if (nType.InnerText.Equals("7"))
                                 {
                                     // Close
                                     result = ShowMessage(nType.InnerText, xMessageData != null ? xMessageData.InnerText : null, ref strAddData, nTimeout);
                                 }


                             }
                         }

                         // 306 comes from DialogResults.Close; in that case no answer is written
                         // and the connection is simply closed.
                         if (result != 306)
                         {
                             // Формируем ответ
                             XmlDocument xDocOut = new XmlDocument();
                             // A type 3 request with uid u1 that ends in OK produces response with
                             // type 3, uid u1, data 1 and adata with the chosen entry.
                             XmlNode xRootOut = xDocOut.CreateElement("response");

                             xDocOut.AppendChild(xRootOut);

                             // Тип
                             if (nType != null)
                             {
                                 XmlNode xTypeOut = xDocOut.CreateElement("type");
                                 xTypeOut.InnerText = nType.InnerText;
                                 xRootOut.AppendChild(xTypeOut);
                             }

                             // GUI
                             if (nUid != null)
                             {
                                 XmlNode xGUIOut = xDocOut.CreateElement("uid");
                                 xGUIOut.InnerText = nUid.InnerText;
                                 xRootOut.AppendChild(xGUIOut);
                             }

                             // Blok data
                             XmlNode xDataOut = xDocOut.CreateElement("data");
                             xDataOut.InnerText = result.ToString();
                             xRootOut.AppendChild(xDataOut);

                             // AddData
                             if (!string.IsNullOrEmpty(strAddData))
                             {
                                 XmlNode xAddDataOut = xDocOut.CreateElement("adata");
                                 xAddDataOut.InnerText = strAddData;
                                 xRootOut.AppendChild(xAddDataOut);
                             }


                             // InnerXml has no XML declaration, and it is encoded with the same
                             // code page as the request.
                             Byte[] buffer = Encoding.GetEncoding(Configuration.CodePage).GetBytes(xDocOut.InnerXml);
                             client.GetStream().Write(buffer, 0, buffer.Length);
                         }
                     }
                     catch (Exception )
                     {
                     }
                 }

                 // Reached after a reply, after no reply, or when nothing was read.
                 if (client.Connected)
                 {
                     client.GetStream().Flush();
                 }
            }
            // The client is closed on every path through this method.
            client.Close();
        }

        /// <summary>
        /// Получить пришедшие данные за время в мс
        /// </summary>
        /// <param name="client"></param>
        /// <param name="ms"></param>
        /// <param name="buffer"> то что вернули</param>
        /// <returns></returns>
        private int ReadSocket(TcpClient client, long ms, out byte[] buffer)
        {
            // The timer marks the end of reading; its Elapsed handler stops it, which clears
            // Enabled and ends the loop below.
            Timer oTimer = new Timer();
            oTimer.Interval = ms;
            oTimer.Elapsed += OnTimedEvent;
            oTimer.Start();

            buffer = null;

            while ((oTimer.Enabled) && (! _needStops))
            {
                try
                {
                    // Reading continues until the timer ends even after the peer has sent
                    // everything, so short requests still wait the full timeout.
                    if (IsSocketLive(client) && (client.Available > 0))
                    {
                        byte[] incomingBuffer = new byte[client.Available];
                        Int32 succeeded = client.GetStream().Read(incomingBuffer, 0, incomingBuffer.Length);

                        if (succeeded == incomingBuffer.Length)
                        {
                            Int32 oldlength =0;
                            if (buffer == null)
                            {
                                // The buffer grows by copying: a 100-byte chunk and then a 50-byte
                                // chunk give 150 bytes, with the second chunk copied in at offset
                                // 100.
                                buffer = new byte[succeeded];
                            }
                            else
                            {
                                //переразмерка
                                byte[] newarray = new byte[buffer.Length + succeeded];
                                oldlength = buffer.Length;
                                buffer.CopyTo(newarray, 0);
                                buffer = newarray;
                            }

                            incomingBuffer.CopyTo(buffer, oldlength);
                        }
                    }
                }
                catch (Exception )
                {
                    // Any read error ends the loop at once; bytes already gathered are still
                    // returned.
                    oTimer.Enabled = false;
                }
            }

            oTimer.Close();

            if (buffer != null)
            {
                // Returns the total bytes gathered, or 0 if nothing arrived before the timeout or
                // a stop.
                return buffer.Length;
            }
            return 0;
        }

        /// <summary>
        /// Shared by every ReadSocket call; it stops whichever timer raised the event.
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            Timer _oTimer = source as Timer;

            if (_oTimer != null)
            {
                _oTimer.Stop();
            }
        }


        #region Доп функции

        /// <summary>
        /// Проверка на жив ли сокет
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected static bool IsSocketLive(TcpClient connection)
        {
            // Starts as live, so a client with unread data counts as live without polling.
            Boolean part1 = true;

            if (connection == null)
            {
                return false;
            }

            if (connection.Available == 0)
            {

                IPEndPoint ipep = connection.Client.RemoteEndPoint as IPEndPoint;

                if (ipep != null)
                     if (ipep.Address != null)
                         if (!ipep.Address.Equals(new IPAddress(0)))
                              part1 = !(connection.Client.Poll(500, SelectMode.SelectRead) && (connection.Available == 0));
            }

            return part1;
        }

        /// <summary>
        /// Отобразить окошко
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strData"></param>
        /// <param name="strAddData"></param>
        /// <param name="timeoutSec"></param>
        /// <returns></returns>
        private Int32 ShowMessage(string type, string strData, ref string strAddData, Int32 timeoutSec)
        {
            Int32 typeId;
            // A type that is not a number gives 1, the same code as a malformed request.
            if (!Int32.TryParse(type, out typeId))
            {
                return 1; // Ошибочка
            }

            // Types 1, 2, 5 and 7 clear adata, so their answer carries none; 3 and 4 return the
            // user's entry in it.
            switch (typeId)
            {
                //info
                case 1:
                    _parentForm.CurrentIcon = IconsType.ShowMessage;
                    strAddData = null;
                    return ShowInfoBox(strData, timeoutSec);

                //message
                case 2:
                    _parentForm.CurrentIcon = IconsType.ShowMessage;
                    strAddData = null;

                    return ShowMessageBox(strData, timeoutSec);

                //list
                case 3:
                    _parentForm.CurrentIcon = IconsType.ShowList;

                    return ShowListBox(strData, ref strAddData, timeoutSec);

                //edit
                case 4:
                    _parentForm.CurrentIcon = IconsType.ShowEdit;

                    return ShowEditBox(strData, ref strAddData, timeoutSec);

                //print
                case 5:
                    strAddData = null;

                    return ShowPrintBox(strData);
                //close
                case 7:
                    _parentForm.CurrentIcon = IconsType.ShowMessage;
                    strAddData = null;

                    return CloseBox();
            }

            // Any other number, such as 6, gives 0 and leaves adata as the request sent it.
            return 0;
        }

        /// <summary>
        /// Показать стандартное окошко
        /// </summary>
        private Int32 ShowMessageBox(string strData, Int32 timeout)
        {
            // Stays 0 when the data does not parse or the dialog result has no case below.
            Int32 nResult = 0; //err
            MessageData mesData = new MessageData(MessageData.EType.Message);
            if (mesData.Parse(strData) == 0)
            {
                var dlghelp = new RouteMessageBox(_dlg);
                mesData.TimeoutSec = timeout; // ориентируемся пока на полученный таймаут
                dlghelp.Process(mesData);

                // Each button maps to one bit value (1, 2, 4, 8, 16, 32); Close maps to 306, which
                // suppresses the answer.
                switch (dlghelp.DlgResult)
                {
                    case DialogResults.Ok:
                        nResult = 1;
                        break;
                    case DialogResults.Yes:
                        nResult = 2;
                        break;
                    case DialogResults.Cancel:
                        nResult = 4;
                        break;
                    case DialogResults.No:
                        nResult = 8;
                        break;
                    case DialogResults.Timeout:
                        nResult = 16;
                        break;
                    case DialogResults.None:
                        nResult = 32;
                        break;
                    case DialogResults.Close:
                        nResult = 306;
                        break;
                }
            }

            return nResult;
        }

        /// <summary>
        /// Показать стандартное окошко
        /// </summary>
        private Int32 ShowInfoBox(string strData, Int32 timeout)
        {
            // This value is never changed, so an info box always answers 0 whatever the dialog
            // does.
            Int32 nResult = 0;

            MessageData mesData = new MessageData(MessageData.EType.Info);
            if (mesData.Parse(strData) == 0)
            {
                var dlghelp = new RouteInfoBox(_dlg);
                mesData.TimeoutSec = timeout; // ориентируемся пока на полученный таймаут
                dlghelp.Process(mesData);
            }

            return nResult;
        }

        /// <summary>
        /// Закрыть окошко
        /// </summary>
        private Int32 CloseBox()
        {
            // 0 when the dialog was stopped; 1 if any step threw.
            Int32 nResult = 0;

            try
            {
                // запускаем диалог устанавливаем параметры
                if (_dlg == null)
                {
                    _dlg = new DialogViewModel();
                }

                _dlg.InitInternal();
                _dlg.Stop();
                _dlg.GetResult();
            }
            catch (Exception)
            {
                nResult = 1;
            }
        

            return nResult;
        }

        /// <summary>
        /// Показать стандартное окошко
        /// </summary>
        private Int32 ShowListBox(string strData, ref string strAddData, Int32 timeoutSec)
        {
            Int32 nResult = 0; //err
            MessageData mesData = new MessageData(MessageData.EType.List);
            // The incoming adata is passed to Parse along with the data.
            if (mesData.Parse(strData, strAddData) == 0)
            {
                RouteListBox dlghelp = new RouteListBox(_dlg);
                mesData.TimeoutSec = timeoutSec; // ориентируемся пока на полученный таймаут
                dlghelp.Process(mesData);
                // The user's entry replaces adata for the answer.
                strAddData = dlghelp.UserData;

                switch (dlghelp.DlgResult)
                {
                    case DialogResults.Ok:
                        nResult = 1;
                        break;
                    case DialogResults.Cancel:
                        nResult = 4;
                        break;
                    case DialogResults.Yes:
                        nResult = 2;
                        break;
                    case DialogResults.No:
                        nResult = 8;
                        break;
                    case DialogResults.Timeout:
                        nResult = 16;
                        break;
                    case DialogResults.None:
                        nResult = 32;
                        break;
                    case DialogResults.Close:
                        nResult = 306;
                        break;
                }
            }

            return nResult;
        }
 
        /// <summary>
        /// Показать стандартное окошко
        /// </summary>
        private Int32 ShowEditBox(string strData, ref string strAddData, Int32 timeoutSec)
        {
            Int32 nResult = 0; //err
            MessageData mesData = new MessageData(MessageData.EType.Edit);
            if (mesData.Parse(strData, strAddData) == 0)
            {
                RouteEditBox dlghelp = new RouteEditBox(_dlg);
                mesData.TimeoutSec = timeoutSec; // ориентируемся пока на полученный таймаут
                dlghelp.Process(mesData);
                strAddData = dlghelp.UserData;

                switch (dlghelp.DlgResult)
                {
                    case DialogResults.Ok:
                        nResult = 1;
                        break;
                    case DialogResults.Cancel:
                        nResult = 4;
                        break;
                    case DialogResults.Yes:
                        nResult = 2;
                        break;
                    case DialogResults.No:
                        nResult = 8;
                        break;
                    case DialogResults.Timeout:
                        nResult = 16;
                        break;
                    case DialogResults.None:
                        nResult = 32;
                        break;
                    // Error is set when ShowEditSetting rejects the queries, so a bad edit request
                    // answers 64.
                    case DialogResults.Error:
                        nResult = 64;
                        break;
                    case DialogResults.Close:
                        nResult = 306;
                        break;
                }
            }
            return nResult;
        }

        /// <summary>
        /// Печать на принтере
        /// </summary>
        private Int32 ShowPrintBox(string strData)
        {
            // 0 unless the print helper ends in Error or throws, both of which give 64.
            Int32 nResult = 0; //err

            try
            {
                // The new FormPrint is passed as the owner; RoutePrintBox closes its own dialog
                // when this owner closes.
                RoutePrintBox dlghelpr = new RoutePrintBox(new FormPrint());
                dlghelpr.Process(strData);

                switch (dlghelpr.DlgResult)
                {
                    case DialogResults.Error:
                        nResult = 64;
                        break;
                }
            }
            catch
            {
                return 64;
            }

            return nResult;
        }

        // Загрузка файла конфигурации
        public bool Load(string fileName)
        {
            XmlSerializer ser = null;

            try
            {
                ser = new XmlSerializer(typeof(PosGUIModel));
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    Configuration = (PosGUIModel)ser.Deserialize(fs);
                }

                // On any failure false is returned and Configuration keeps its previous value.
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion
    }


    /// <summary>
    /// Роутинг диалоговых окошек
    /// </summary>
    internal class RouteInfoBox : IDisposable
    {
        /// <summary>
        /// Created in the constructor and started by Process, so Process can run only once per
        /// instance.
        /// </summary>
        private readonly Thread _thread;

        /// <summary>
        /// Ссылка на диалог
        /// </summary>
        private DialogViewModel _dlg;

        /// <summary>
        /// результат роутинга диалогового окна
        /// </summary>
        public volatile DialogResults DlgResult;


        public RouteInfoBox(DialogViewModel dlg):this()
        {
            _dlg = dlg;
        }

        /// <summary>
        /// Роутим диалог
        /// </summary>
        public RouteInfoBox()
        {
            _dlg = null;
            _thread = new Thread(IdleThread);
            DlgResult = DialogResults.NoInit;
        }

        /// <summary>
        /// Передать данные
        /// </summary>
        /// <param name="mesData"></param>
        public void Process(object mesData)
        {
            _thread.Start(mesData);

            // Returns as soon as the dialog thread writes any value other than NoInit, including
            // Error from its catch.
            while (DlgResult == DialogResults.NoInit)
            {
                Thread.Sleep(30);
            }

        }

        /// <summary>
        /// Поток роутинга
        /// </summary>
        /// <param name="oMesData"></param>
        private void IdleThread(object oMesData)
        {
            var messData = oMesData as MessageData;

            if (messData != null)
            {
                try
                {


                    if (_dlg == null)
                    {
                        _dlg = new DialogViewModel();
                    }


                    _dlg.ShowSetting(messData.Message, messData.Caption, messData.Icon, messData.TimeoutSec);
                    // This first result may already release Process before the dialog is made
                    // visible.
                    DlgResult = _dlg.GetResult();

                    if (!_dlg.Visible)
                    {
                        this._dlg.Visible = true;
                    }

                    DlgResult = _dlg.GetResult();


                }
                catch (Exception )
                {
                    DlgResult = DialogResults.Error;
                }
            }
        }

        /// <summary>
        /// Уборка стека
        /// </summary>
        public void Dispose()
        {
            if (_dlg != null)
            {
                _dlg.Close();
            }
            _thread.Abort();
        }
    }

    /// <summary>
    /// Роутинг диалоговых окошек
    /// </summary>
    internal class RouteMessageBox : IDisposable
    {
        private readonly Thread _thread;

        /// <summary>
        /// Ссылка на диалог
        /// </summary>
        private DialogViewModel _dlg;

        /// <summary>
        /// результат роутинга диалогового окна
        /// </summary>
        public volatile DialogResults DlgResult;

        /// <summary>
        /// Set by the finish handler; it keeps the dialog thread alive until the dialog reports
        /// that it is done.
        /// </summary>
        private volatile bool needFinish;

        public RouteMessageBox(DialogViewModel dlg):this()
        {
            _dlg = dlg;
        }

        /// <summary>
        /// Роутим диалог
        /// </summary>
        public RouteMessageBox()
        {
            _dlg = null;
            _thread = new Thread(IdleThread);
            DlgResult = DialogResults.NoInit;
            needFinish = false;
        }

        /// <summary>
        /// Передать данные
        /// </summary>
        /// <param name="mesData"></param>
        public void Process(object mesData)
        {
            _thread.Start(mesData);
          
            // Waits while the result is InProcess, Init or NoInit; a final value from GetResult or
            // OnFinish ends the wait.
            while (DlgResult == DialogResults.InProcess || DlgResult == DialogResults.Init || DlgResult == DialogResults.NoInit)
            {
                Thread.Sleep(30);
            }

        }

        /// <summary>
        /// Поток роутинга
        /// </summary>
        /// <param name="oMesData"></param>
        private void IdleThread(object oMesData)
        {
            var messData = oMesData as MessageData;

            if (messData != null)
            {
                if (_dlg == null)
                {
                    _dlg = new DialogViewModel();
                }

                // The handler is attached before the dialog is set up, so a finish raised during
                // setup is not missed.
                _dlg.OnFinish += _dlg_OnFinish;

                // устанавливаем сообщения
                _dlg.ShowSetting(messData.Message, messData.Caption, messData.Buttons, messData.Icon, messData.TimeoutSec);

                DlgResult = _dlg.GetResult();

                _dlg.Visible = true;

                while (!needFinish)
                {
                    Thread.Sleep(30);
                }
            }
        }

        private void _dlg_OnFinish(DialogResults dlgResult)
        {
            DlgResult = dlgResult;
            needFinish = true;
            // Core passes the same view model to every helper, so the handler is detached to stop
            // a later dialog from calling back into this helper.
            _dlg.OnFinish -= _dlg_OnFinish ;
       
        }

        /// <summary>
        /// Уборка стека
        /// </summary>
        public void Dispose()
        {
            if (_dlg != null)
            {
                _dlg.Close();
            }
            _thread.Abort();
        }
    }

    /// <summary>
    /// Роутинг диалоговых окошек
    /// </summary>
    internal class RouteListBox : IDisposable
    {
        private readonly Thread _thread;

        /// <summary>
        /// Ссылка на диалог
        /// </summary>
        private DialogViewModel dvModel;

        /// <summary>
        /// результат роутинга диалогового окна
        /// </summary>
        public volatile DialogResults DlgResult;

        public string UserData;

        private volatile bool needFinish;

        public RouteListBox(DialogViewModel dlg):this()
        {
            dvModel = dlg;
        }

        /// <summary>
        /// Роутим диалог
        /// </summary>
        private RouteListBox()
        {
            // This constructor is private and reached only through the one that takes a view
            // model.
            dvModel = null;
            _thread = new Thread(IdleThread);
            DlgResult = DialogResults.NoInit;
        }

        /// <summary>
        /// Передать данные
        /// </summary>
        /// <param name="mesData"></param>
        public void Process(object mesData)
        {
            _thread.Start(mesData);

            
            while (DlgResult == DialogResults.InProcess || DlgResult == DialogResults.Init || DlgResult == DialogResults.NoInit)
            {
                Thread.Sleep(30);
            }

        }

        /// <summary>
        /// Поток роутинга
        /// </summary>
        /// <param name="oMesData"></param>
        private void IdleThread(object oMesData)
        {
            var messData = oMesData as MessageData;

            if (messData != null)
            {
                dvModel.OnFinish += _dlg_OnFinish;

                dvModel.ShowSetting(messData.Message, messData.Caption, messData.Buttons, messData.Icon, messData.TimeoutSec);

                // The list entries come from the parsed queries after the common settings are
                // applied.
                dvModel.ShowListSetting(messData.Queries);
                DlgResult = dvModel.GetResult();
                dvModel.Visible = true;
                while (!needFinish)
                {
                    Thread.Sleep(30);
                }
            }
        }

        private void _dlg_OnFinish(DialogResults dlgResult)
        {
            DlgResult = dlgResult;
            // The user's choice is copied out of the view model when the dialog finishes.
            UserData = dvModel.UserEnter;
            needFinish = true;
            dvModel.OnFinish -= _dlg_OnFinish;
        }

        /// <summary>
        /// Уборка стека
        /// </summary>
        public void Dispose()
        {
            if (dvModel != null)
            {
                dvModel.Close();
            }
            _thread.Abort();
        }
    }

    /// <summary>
    /// Роутинг диалоговых окошек
    /// </summary>
    internal class RouteEditBox : IDisposable
    {
        private readonly Thread _thread;

        /// <summary>
        /// Ссылка на диалог
        /// </summary>
        private DialogViewModel _dlg;

        /// <summary>
        /// результат роутинга диалогового окна
        /// </summary>
        public volatile DialogResults DlgResult;

        public string UserData;

        private volatile bool needFinish;

        public RouteEditBox(DialogViewModel dlg):this()
        {
            _dlg = dlg;
        }

        /// <summary>
        /// Роутим диалог
        /// </summary>
        public RouteEditBox()
        {
            _dlg = null;
            _thread = new Thread(IdleThread);
            DlgResult = DialogResults.NoInit;
            needFinish = false;
        }

        /// <summary>
        /// Передать данные
        /// </summary>
        /// <param name="mesData"></param>
        public void Process(object mesData)
        {
            _thread.Start(mesData);

            while (DlgResult == DialogResults.InProcess || DlgResult == DialogResults.Init || DlgResult == DialogResults.NoInit)
            {
                Thread.Sleep(30);
            }

        }

        /// <summary>
        /// Поток роутинга
        /// </summary>
        /// <param name="oMesData"></param>
        private void IdleThread(object oMesData)
        {
            var messData = oMesData as MessageData;

            if (messData != null)
            {
                if (_dlg == null)
                {
                    _dlg = new DialogViewModel();
                }

                _dlg.OnFinish += _dlg_OnFinish;

                // устанавливаем сообщения
                _dlg.ShowSetting(messData.Message, messData.Caption, messData.Buttons, messData.Icon, messData.TimeoutSec);

                // A nonzero return means the queries were rejected; the dialog is not shown and
                // the result is Error.
                if (_dlg.ShowEditSetting(messData.Queries) != 0)
                {
                    _dlg.OnFinish -= _dlg_OnFinish;
                    DlgResult = DialogResults.Error;
                    return;
                }


                DlgResult = _dlg.GetResult();

                _dlg.Visible = true;

                while (!needFinish)
                {
                    Thread.Sleep(30);
                }
            }
        }

        private void _dlg_OnFinish(DialogResults dlgResult)
        {
            DlgResult = dlgResult;
            UserData = _dlg.UserEnter;
            needFinish = true;
            _dlg.OnFinish -= _dlg_OnFinish;

        }

        /// <summary>
        /// Уборка стека
        /// </summary>
        public void Dispose()
        {
            if (_dlg != null)
            {
                _dlg.Close();
            }
            _thread.Abort();
        }
    }


    /// <summary>
    /// Роутинг диалоговых окошек
    /// </summary>
    internal class RoutePrintBox : IDisposable
    {
        private readonly Thread _thread;

        /// <summary>
        /// Ссылка на диалог
        /// </summary>
        private FormPrint _dlg;

        private readonly Form _owner;

        /// <summary>
        /// результат роутинга диалогового окна
        /// </summary>
        public volatile DialogResults DlgResult;

        public RoutePrintBox(Form owner):this()
        {
            _owner = owner;
            // Closing the owner closes the print dialog too.
            owner.FormClosed += OwnerOnFormClosed;
        }

        private void OwnerOnFormClosed(object sender, FormClosedEventArgs formClosedEventArgs)
        {
            if (_dlg != null)
            {
                if (!_dlg.Disposing)
                {
                    // The dialog runs on the helper thread, so Close is marshalled there through
                    // Invoke.
                    _dlg.Invoke(new MethodInvoker(_dlg.Close));
                }
            }
        }

        /// <summary>
        /// Роутим диалог
        /// </summary>
        public RoutePrintBox()
        {
            _dlg = null;
            _owner = null;
            _thread = new Thread(IdleThread);
            DlgResult = DialogResults.NoInit;
        }

        /// <summary>
        /// Передать данные
        /// </summary>
        /// <param name="mesData"></param>
        public void Process(object mesData)
        {
            _thread.Start(mesData);

            // Init is written just before ShowDialog, so Process returns while the dialog is still
            // open; the caller then sees Init and answers 0.
            while (DlgResult == DialogResults.NoInit)
            {
                Thread.Sleep(30);
            }

        }

        /// <summary>
        /// Поток роутинга
        /// </summary>
        /// <param name="oMesData"></param>
        private void IdleThread(object oMesData)
        {
            var messData = oMesData as string;

            if (messData != null)
            {
                try
                {
                    _dlg = new FormPrint();
                    _dlg.FormClosing += new FormClosingEventHandler(DlgFormClosing);
                    _dlg.TextPrint = messData;

                    DlgResult = DialogResults.Init;
                    // ShowDialog runs its own message loop on this thread and returns when the
                    // form closes, after which the result becomes Ok.
                    _dlg.ShowDialog(); 

                    DlgResult = DialogResults.Ok;
                }
                catch (Exception)
                {
                    DlgResult = DialogResults.Error;
                }
            }
        }

        private void DlgFormClosing(object sender, FormClosingEventArgs e)
        {
            // The owner handler is removed when the dialog closes, so a later owner close does not
            // try to close it.
            _owner.FormClosed -= OwnerOnFormClosed;
        }

    /// <summary>
        /// Уборка стека
        /// </summary>
        public void Dispose()
        {
            if (_dlg != null)
            {
                _dlg.Close();
            }
            _thread.Abort();
        }
    }

 

}
