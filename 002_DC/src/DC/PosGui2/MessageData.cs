/*
 * Turns text sent for a dialog into its settings. Parse picks a parser by Type: Info and Message
 * take one string laid out as level^control^caption^message, while List and Edit take that string
 * plus a second string of queries. Each parser returns 0 on success or a numbered error code, and
 * ';' in the message and queries becomes a newline. Buttons and Icon then map the parsed Control
 * bits and Level onto WPF message box buttons and images.
 */
using System;
using System.Text;

using System.Windows;


namespace DC.PosGui2
{
    internal class MessageData
    {
        public enum EType
        {
            Info = 0,
            Message,
            List,
            Edit,
            Print
        }
        /// <summary>
        /// The bit values line up with the masks in Buttons: 14 is Yes|Cancel|No, 5 is Ok|Cancel
        /// and 10 is Yes|No.
        /// </summary>
        [Flags]
        public enum Ebuttons
        {
            MbOk = 1,
            MbYes = 2,
            MbCancel = 4,
            MbNo = 8,
            MbTimeout = 0x10,
            MbEscape = 0x20,
            MbError = 0x40,
        }
        public EType Type;

        public int Level;
        public int Control;
        /// <summary>
        /// Wider masks are tested first. For example, Control 7 fails the 14 test (7&amp;14 is 6)
        /// but matches 5, giving OKCancel. A lone Yes bit still gives YesNo, while zero, or No or
        /// Cancel alone, give OK.
        /// </summary>
        public MessageBoxButton Buttons
        {
            get
            {
                if ((Control & 14) == 14)
                {
                    return MessageBoxButton.YesNoCancel;
                }
                if ((Control & 5) == 5)
                {
                    return MessageBoxButton.OKCancel;
                }
                if ((Control & 10) == 10)
                {
                    return MessageBoxButton.YesNo;
                }
                if ((Control & 2) == 2)
                {
                    return MessageBoxButton.YesNo;
                }
                return MessageBoxButton.OK;
            }
        }

        public MessageBoxImage Icon
        {
            get
            {
                switch (Level)
                {
                    case 1:
                        return MessageBoxImage.Asterisk;
                    case 2:
                        return MessageBoxImage.Question;
                    case 3:
                        return MessageBoxImage.Exclamation;
                    case 4:
                        return MessageBoxImage.Hand;
                    default:
                        return MessageBoxImage.None;
                }
            }
        }

        public string Caption;
        public string Message;
        public string Queries;

        public int TimeoutSec;

        private const string std_err = "Error parse data string: {0}";

        public MessageData(EType type)
        {
            Type = type;
            Level = 0; 
            Control = 0;
            Caption = "";
            Message = "";
            TimeoutSec = 30;
        }
        public int Parse(string data)
        {
            if (Type == EType.Info)
            {
                return ParseInfo(data);
            }
            else if (Type == EType.Message)
            {
                return ParseMessage(data);
            }
            // Print, and List or Edit called with one string, return 100; the two-string overload
            // returns 101 for the other types.
            return 100;
        }
        public int Parse(string message, string data)
        {
            if (Type == EType.List)
            {
                return ParseList(message, data);
            }
            else if (Type == EType.Edit)
            {
                return ParseEdit(message, data);
            }
            return 101;
        }
        private string GetNormString(string data)
        {
            // Joins the ';' parts with '\n', but a newline is added only once text exists, so
            // leading empty parts vanish: ";a;;b" becomes "a\n\nb".
            StringBuilder s = new StringBuilder(string.IsNullOrEmpty(data) ? 0 : data.Length + 50);
            if (!string.IsNullOrEmpty(data))
            {
                string[] lines = data.Split(';');
                foreach (string line in lines)
                {
                    if (s.Length != 0)
                    {
                        s.Append('\n');
                    }
                    s.Append(line);
                }
            }
            return s.ToString();
        }
        public int ParseInfo(string data)
        {
            return ParseMessage(data);
        }
        public int ParseMessage(string data)
        {
            if (string.IsNullOrEmpty(data) || (data.Length < 3)) return 1;      //Ошибка формата строки

            try
            {
                // Fields keep their previous values when left empty, so "^^^x" parses with only
                // Message set to "x". A failed TryParse, being an out argument, also resets Level
                // or Control to 0.
                int stPos = 0, endPos;
                endPos = data.IndexOf('^');
                if (endPos < 0)
                {
                    return 2;                   //Ошибка формата строки
                }
                if ((endPos > 0) && !int.TryParse(data.Substring(stPos, endPos - stPos), out Level))
                {
                    return 3;                    //Ошибка значения Level
                }
                stPos = ++endPos;
                endPos = data.IndexOf('^', stPos);
                if (endPos < 0)
                {
                    return 4;                    //Ошибка формата строки
                }
                if ((endPos - stPos > 0) && !int.TryParse(data.Substring(stPos, endPos - stPos), out Control))
                {
                    return 5;                   //Ошибка значения Control
                }
                stPos = ++endPos;
                endPos = data.IndexOf('^', stPos);
                if (endPos < 0)
                {
                    return 6;                    //Ошибка формата строки
                }
                if (endPos - stPos > 0) Caption = data.Substring(stPos, endPos - stPos);
                stPos = ++endPos;
                // Everything after the third '^' is the message, '^' included, so "1^5^Title^A;B"
                // gives Level 1, Control 5, Caption "Title" and Message "A\nB".
                if (data.Length > stPos) Message = GetNormString(data.Substring(stPos, data.Length - stPos));
            }
            catch (Exception)
            {
                return 16;                  //EXCEPTION
            }

            return 0;
        }
        public int ParseList(string message, string data)
        {
            int ret;
            // Queries is set only when the message part parses, so it stays null after a failure.
            if ((ret = ParseMessage(message)) == 0)
            {
                Queries = GetNormString(data);
            }
            return ret;
        }
        public int ParseEdit(string message, string data)
        {
            return ParseList(message, data);
        }
    }
}
