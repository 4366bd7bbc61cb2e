/*
 * Represents one FTP reply as a numeric code and text, derives its type and category from the
 * code's digits, and links to the reply read before it. Parse builds a reply from text.
 * IsResponsePositive judges a whole chain and requires every reply in it to be positive.
 */
using System;

namespace DorsaBex.IMan.FTP
{
    public class FtpResponse
    {
        public const int ServerReady           = 220;
        public const int OpeningDataConnection = 150;

        public int Code;
        public string Text;

        /// <summary>
        /// Earlier reply from the same ReceiveResponse call, or null for the oldest.
        /// </summary>
        public FtpResponse Previous;


        public enum ResponseCategory : byte
        {
            Syntax              = 0,
            Information         = 1,
            Connections         = 2,
            AuthenticationAndAccounting = 3,
            Unknown             = 4,
            FileSystem          = 5
        }

        public enum ResponseType : byte
        {
            Unknown                     = 0,
            PositivePreliminary         = 1,
            PositiveCompletion          = 2,
            PositiveIntermediate        = 3,
            TransientNegativeCompletion = 4,
            PermanentNegativeCompletion = 5
        }

        public ResponseCategory Category
        {
            get
            {
                // The tens digit picks the category, e.g. 226 gives 2 (Connections). Digits 6 to 9
                // and negative codes give Unknown.
                int cat_num = (Code/10) % 10;

                if(cat_num > 5 || cat_num < 0) // invalid category
                    return ResponseCategory.Unknown;

                return (ResponseCategory)((byte)cat_num);
            }
        }

        public ResponseType Type
        {
            get
            {
                // The hundreds digit picks the type, e.g. 331 gives 3 (PositiveIntermediate) and
                // 550 gives 5. Codes of 1000 and above use only their hundreds digit.
                int type_num = (Code/100) % 10;

                if(type_num > 5 || type_num < 0) // invalid type
                    return ResponseType.Unknown;

                return (ResponseType)((byte)type_num);
            }
        }

        public bool IsPositive
        {
            get
            {
                // Types 1, 2 and 3 count as positive.
                return Type != ResponseType.Unknown &&
                       Type != ResponseType.TransientNegativeCompletion &&
                       Type != ResponseType.PermanentNegativeCompletion;
            }
        }

        public FtpResponse(int code, string text)
        {
            Code = code;
            Text = text;
        }

        public FtpResponse(int code)
            : this(code, "")
        {
        }

        public FtpResponse()
            : this(0)
        {
        }

        public static FtpResponse Parse(string representation)
        {
            // Text shorter than three characters, or not starting with a number, gives null.
            if (representation.Length < 3)
                return null;

            FtpResponse response = new FtpResponse();

            try
            {
                response.Code = int.Parse(representation.Substring(0, 3));
            }
            catch (FormatException)
            {
                return null;
            }

            if (response.Code < 0)
                return null;

            // Text starts after the fourth character, which skips the space or dash after the
            // code. A four-character line gets empty text.
            if (representation.Length > 4)
                response.Text = representation.Substring(4);
            else
                response.Text = "";

            return response;
        }

        public override string ToString()
        {
            return Code + " (" + Type + ", " + Category + " ) \"" + Text + "\"";
        }

        public static bool IsResponsePositive(FtpResponse response)
        {
            if (response == null)
                return false;

            // Walks the chain through Previous: 226 after 150 is positive, but 226 after 550 is
            // not. A null response is negative.
            while (response != null)
            {
                if (!response.IsPositive)
                    return false;

                response = response.Previous;
            }

            return true;
        }
    }
}
