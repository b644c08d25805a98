/*
 * Defines the contract for network error handlers, and one handler that checks a cWWW result,
 * keeps an error message and dialog mode, and shows a dialog through the listener from cAustin.
 * Callers call errorCheck first. When it reports an error, they run ErrorDialog as a coroutine and
 * then read isRetrySelected. GetHttpStatus is a shared helper that reads the numeric code from a
 * STATUS response header.
 */
using UnityEngine;
using System.Collections;

namespace TallaVio.AUSTIN.Network
{
    public abstract class aErrorHandler
    {
        public abstract bool isError { get; }
        public abstract bool isRetrySelected { get; }

        public abstract bool errorCheck(cWWW www);
        public abstract IEnumerator ErrorDialog();

        protected string GetTimeoutMessage()
        {
            string message = string.Empty;

            return message;
        }

        protected string GetStrageCapacityLackMessage()
        {
            string message = string.Empty;

            return message;
        }

        // ステータスコードから"HTTP/1.1 XXX ***..."の数字部分を抽出して返す
        // 正常に取得できない場合は0
        public static int GetHttpStatus(System.Collections.Generic.Dictionary<string,string> responseHeaders, System.Action<string> statusCallback = null)
        {
            string status;
            // Example: "HTTP/1.1 404 Not Found" splits on spaces, and the second word parses to
            // 404; a missing header, a single word or non-numeric text gives 0.
            if( responseHeaders != null && responseHeaders.TryGetValue("STATUS", out status) )
            {
                var words = status.Split(new char[] { ' ' });
                if (statusCallback != null)
                {
                    // The callback gets the whole status line, even when no code can be parsed
                    // from it.
                    statusCallback(status);
                }
                if (words.Length >= 2)
                {
                    int code = 0;
                    if (int.TryParse(words[1], out code))
                    {
                        return code;
                    }
                }
            }
            return 0;
        }
    }

    public class cErrorHandler : aErrorHandler
    {
        string m_errorstr;

        eDialogMode m_mode;

        bool m_isRetrySelected;

        public cErrorHandler(eDialogMode mode = eDialogMode.Usually)
        {
            m_mode = mode;
            m_isRetrySelected = false;
        }

        public override bool isError
        {
            get
            {
                return m_errorstr != string.Empty;
            }
        }

        public override bool isRetrySelected
        {
            get
            {
                return m_isRetrySelected;
            }
        }

        public override bool errorCheck(cWWW www)
        {
            // Reset on each check, so a retry choice from an earlier dialog is not reported for
            // this request.
            m_isRetrySelected = false;

            if( m_mode == eDialogMode.Usually )
            {
                this.m_errorstr = string.Empty;

                // Timeout is checked before storage shortage, so when both are set only the
                // timeout is recorded.
                if( www.timeout == true )
                {
                    this.m_errorstr = GetTimeoutMessage();
                }
                else if( www.strageCapacityLack )
                {
                    // After the mode changes, later errorCheck calls skip the Usually block and
                    // only report the message already stored.
                    m_mode = eDialogMode.StrageAvailableShortage;
                    this.m_errorstr = GetStrageCapacityLackMessage();
                }
            }
            return this.isError;
        }

        public override IEnumerator ErrorDialog()
        {
            cAustin austin = cAustin.getInstance();
            // Returns the listener's enumerator; m_isRetrySelected is set only when the dialog
            // calls back, so read it after the coroutine finishes.
            return austin.getListner().showDialog(m_mode, (retry) =>
            {
                m_isRetrySelected = retry;
            });
        }
    }
}
