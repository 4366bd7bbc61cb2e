/*
 * Wraps a serial port to drive a receipt-style printer by sending text and short escape byte
 * sequences for fonts, spacing, positioning, barcodes, dot graphics and box borders. Apart from
 * Open, Close and IsOpen, each instance method writes straight to Port without checking it, so
 * Port must be set, or the call throws NullReferenceException. Barcode data is checked by
 * ValidateBarcodeData before any bytes are sent. A static background loop can share another
 * printer's port and send CancelPrint repeatedly. StartCancelingThread and StopCancelingThread
 * switch that loop on and off.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DorsaBex.IMan.IO.Ports;


namespace DorsaBex.IMan.IO
{
  public class SerialPrinterException : Exception
  {
    public SerialPrinterException() : base("SerialPrinter exception") { }
    public SerialPrinterException(string message)
        : base("SerialPrinter: " + message) { }
  }

  public class SerialPrinter
  {
    /// <summary>
    /// Public and writable, so the port can be swapped after construction; no method here re-checks
    /// it, apart from Open, Close and IsOpen.
    /// </summary>
    public SerialPort Port;

    public SerialPrinter(SerialPort port)
    {
      Port = port;
    }

    public SerialPrinter()
      : this(null)
    {}
    public bool IsOpen
    {
      get { return (Port != null) && Port.IsOpen; }
    }

    /// <summary>
    /// Throws when no port is set; an already open port is left as is, so calling this twice is
    /// harmless.
    /// </summary>
    public void Open()
    {
      if (Port == null)
      {
        throw new SerialPortException(Port, "No SerialPort set to write to");
      }
      if (!Port.IsOpen)
        Port.Open();
    }

    /// <summary>
    /// Does nothing when no port is set or the port is already closed.
    /// </summary>
    public void Close()
    {
      if ((Port != null) && (Port.IsOpen))
        Port.Close();
    }

    public void Write(string text)  
      // Zapiše text na výstup
    {
      Port.Write(text);
    }

    public void WriteLine(string text)
      // Zapiše text na výstup a posune hlavičku na nový řádek
    {
      Port.WriteLine(text);
    }

    public void WriteLine()
      // Posune hlavičku na nový řádek
    {
      Port.WriteLine("");
    }

    public enum FontMode : byte
    {
      Font0 = 0x00,  // 12x24
      Font1 = 0x01,  // 9x17
      Font2 = 0x02,  // 9x17
      Font3 = 0x03,  // 9x17
    }


    /// <summary>
    /// Builds one mode byte by OR-ing flag bits onto the font number; for example Font1 with double
    /// height and underline gives 0x01|0x10|0x40 = 0x51, sent as 27, 33, 0x51.
    /// </summary>
    public void SetMode(FontMode _font_mode, bool _double_height, bool _double_width, bool _underline)
    {
      // v této funkci se nastavují veškeré vlastnosti zápisu textu až na vzdálenost znaků a řádků (viz další metody)
      byte what = (byte)_font_mode;
      if (_double_height) what |= 0x10;
      if (_double_width ) what |= 0x20;
      if (_underline    ) what |= 0x40;
      Port.Write(new byte[] { 27, 33, what }, 0, 3);
    }

    /// <summary>
    /// Sends its own command with a 0 or 1 argument, separate from the underline bit in SetMode.
    /// </summary>
    public void SetUnderline(bool _enable)
    {
      // v této funkci (a její arzdálenosti od SetMode) je zvláštní podtržený text (protože podtržení je akceptováno bez ohledu 
      // na další vlivy, jako to, zda je pozadí vydšé nebo inverzní
      if (_enable)
        Port.Write(new byte[] { 27, 45, 1 }, 0, 3);
      else
        Port.Write(new byte[] { 27, 45, 0 }, 0, 3);
    }

    public void SetInverted(bool _enable)
    {
      if (_enable)
        Port.Write(new byte[] { 27, 0x7B, 1 }, 0, 3);
      else
        Port.Write(new byte[] { 27, 0x7B, 0 }, 0, 3);
    }

    /// <summary>
    /// The byte is passed through unchanged as the command's argument; no range check is made.
    /// </summary>
    public void SetCharacterSpacing(byte _space)
    {
        Port.Write(new byte[] { 27, 0x20, _space }, 0, 3);
    }

    public void SetRowHeight(byte _height)
    {
      Port.Write(new byte[] { 27, 0x33, _height }, 0, 3);
    }

  
    

    /// <summary>
    /// Two-byte command with no argument.
    /// </summary>
    public void Initialize()
    {
      Port.Write(new byte[] { 27, 64 }, 0, 2);
    }

    /// <summary>
    /// Single byte 0x18; this is what the canceling loop below sends every 400 ms.
    /// </summary>
    public void CancelPrint()
    {
      Port.Write(new byte[] { 0x18 }, 0, 1);
    }

    /// <summary>
    /// Chooses between two different two-byte requests. Any reply is not read here.
    /// </summary>
    public void RequestStatus(bool _real_time)
    {
      if (_real_time)
        Port.Write(new byte[] { 0x1D, 5 }, 0, 2);
      else
        Port.Write(new byte[] { 0x1B, 0x76 }, 0, 2);
    }

    public void SetAutoStatus(byte mask)
    {
      Port.Write(new byte[] { 0x1D, 0x61, mask }, 0, 3);
    }

    /// <summary>
    /// Both offsets go out as raw single bytes, so each is limited to 0 to 255.
    /// </summary>
    public void SetRelativePosition(byte _x, byte _y)
    {
      Port.Write(new byte[] { 0x1B, 0x5C, _x, _y }, 0, 4);
    }

    public void SetAbsolutePosition(byte _x, byte _y)
    {
      Port.Write(new byte[] { 0x1B, 0x24, _x, _y }, 0, 4);
    }

    /// <summary>
    /// Bit 0 stands for above and bit 1 for below, so asking for both sends 3 and asking for
    /// neither sends 0.
    /// </summary>
    public void SetBarcodeAutoText(bool _above, bool _below)
    {
      byte what = 0;
      if (_above) what |= 0x01;
      if (_below) what |= 0x02;

      Port.Write(new byte[] { 0x1D, 0x48, what}, 0, 3);
    }

    public void SetBarcodeHeight(byte _height)
    {
      Port.Write(new byte[] { 0x1D, 0x68, _height }, 0, 3);
    }

    public void SetBarcodeWidth(byte _width)
    {
      Port.Write(new byte[] { 0x1D, 0x77, _width }, 0, 3);
    }

    /// <summary>
    /// The members take their default values 0 to 9 in declaration order; WriteBarcode sends that
    /// number as the type byte, so reordering members changes what is sent.
    /// </summary>
    public enum BarcodeType : byte
    {
      UPC_A,
      UPC_B,
      EAN_13,
      EAN_8,
      Code_39,
      Int_2_of_5,
      Code_128A,
      Code_128B,
      Code_128C,
      Code_93
    }

    /// <summary>
    /// Unrecognised or null strings fall through the switch and yield UPC_A, the initial value.
    /// </summary>
    public static BarcodeType StringToBarcodeType(string representation)
    {
      BarcodeType type = BarcodeType.UPC_A;

      switch (representation)
      {
        case "UPC-A"    : type = BarcodeType.UPC_A;    break;
        case "UPC-B"    : type = BarcodeType.UPC_B;    break;
        case "EAN-13"   : type = BarcodeType.EAN_13;   break;
        case "EAN-8"    : type = BarcodeType.EAN_8;    break;
        case "Code 39"  : type = BarcodeType.Code_39;  break;
        case "Interleaved 2 of 5": type = BarcodeType.Int_2_of_5; break;
        case "Code 128A": type = BarcodeType.Code_128A; break;
        case "Code 128B": type = BarcodeType.Code_128B; break;
        case "Code 128C": type = BarcodeType.Code_128C; break;
        case "Code 93"  : type = BarcodeType.Code_93;   break;
      }

      return type;
    }
     
    /// <summary>
    /// Returns null when the data is acceptable and otherwise an error message. check_length only
    /// turns off the length checks; the character checks always run. Code_93 and any enum value
    /// without a case pass unchecked, and Code_39 only gets a length check.
    /// </summary>
    public static string ValidateBarcodeData(BarcodeType type, string data, bool check_length)
    {
      if (data == null)
        return "Data is null";
      switch (type)
      {
        case BarcodeType.UPC_A : 
          // dlouhá, jen číslice
          if (check_length && ((data.Length != 11)))
            return "Data length must be 11 for this type of barcode";
          if (!IsNumeric(data))
            return "This type of barcode uses only numeric data";
          break;

        case BarcodeType.UPC_B :
          // krátká, jen číslice
          if (check_length &&((data.Length != 6)))
            return "Data length must be 6 for this type of barcode";
          if (!IsNumeric(data))
            return "This type of barcode uses only numeric data";
          break;

        case  BarcodeType.EAN_13:
          // dlouhá, jen číslice
          if (check_length &&((data.Length != 12)))
            return "Data length must be 12 for this type of barcode";
          if (!IsNumeric(data))
            return "This type of barcode uses only numeric data";
          break;

        case BarcodeType.EAN_8 :
          // krátká, jen číslice
          if (check_length && ((data.Length != 7)))
            return "Data length must be 7 for this type of barcode";
          if (!IsNumeric(data))
            return "This type of barcode uses only numeric data";
          break;

        case BarcodeType.Code_39:
          // omezená délka, všechna písmena (bez rozlišení malých a velkých)
          if (check_length &&(data.Length > 22))
            return "Data length must be less than 22 for this type of barcode";
          break;
        case BarcodeType.Int_2_of_5:
          // volitelná délka (sudá), jen číslice
          if (check_length && ((data.Length > 23)))
            return "Data length must be less than 23 for this type of barcode";
          if (!IsNumeric(data))
            return "This type of barcode uses only numeric data";
          break;
        // These ranges are compared against the character codes, not against digits in the text.
        case BarcodeType.Code_128A:
          // symboly od 0 do 95
          if (!CharactersInRange(data, 0, 95))
            return "Data characters must be in range <0, 95>";
          break;
        case BarcodeType.Code_128B:
          // symboly od 32 do 127
          if (!CharactersInRange(data, 32, 127))
            return "Data characters must be in range <32, 127>";
          break;
        case BarcodeType.Code_128C:
          // pevný počet čísel (sudá délka), všechny číslice
          if (!CharactersInRange(data, 0, 99))
            return "Data characters must be in range <0, 99>";
          break;
        case BarcodeType.Code_93:
          // volitelná délka, libovolné znaky (jako Code_128b)
          break;
      }

      return null;
    }

    /// <summary>
    /// Message layout: 0x1D, 0x6B, the type number, one byte per data character, then a terminating
    /// 0. For example EAN_8 with "1234567" is 2 + 1 + 7 + 1 = 11 bytes, with type byte 3.
    /// </summary>
    public void WriteBarcode(BarcodeType _type, string _data)
    {
      List<byte> data = new List<byte>();
      data.Add(0x1D);
      data.Add(0x6B);

      data.Add((byte)_type);
      // Validation runs before anything is written, so invalid or null data raises
      // SerialPrinterException and nothing reaches the port.
      string error = ValidateBarcodeData(_type, _data, true);
      if (error != null)
      {
        throw new SerialPrinterException(error);
      }
        
      // Each character is cast to a byte, which keeps only its low 8 bits.
      foreach (char character in _data)
        data.Add((byte)character);
      data.Add(0);

      Port.Write(data.ToArray(), 0, data.Count);
    }

    /// <summary>
    /// char.IsNumber also accepts Unicode numeric characters other than 0 to 9. An empty string
    /// counts as numeric.
    /// </summary>
    static bool IsNumeric(string text)
    {
      foreach (char ch in text)
      {
        if (!char.IsNumber(ch))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Both bounds are inclusive. An empty string passes.
    /// </summary>
    static bool CharactersInRange(string text, byte lower, byte upper)
    {
      foreach (char ch in text)
      {
        if ((ch < lower) || (ch > upper))
          return false;
      }

      return true;
    }

    public enum DotMode : byte
    {
      Doubled8  = 2,
      Tripled8  = 3,
      Quadrupled8 = 4,
      Plain24   = 32,
    }

    /// <summary>
    /// Only the three-byte header is added. _data must already hold everything the printer expects
    /// after the mode byte, and a null _data makes AddRange throw.
    /// </summary>
    public void WriteGraphic(DotMode _mode, byte[] _data)
    {
      List<byte> data = new List<byte>();
      data.Add(27);
      data.Add(42);
      data.Add((byte)_mode);
      data.AddRange(_data);
      Port.Write(data.ToArray(), 0, data.Count);
    }


    /// <summary>
    /// Maps the ASCII letters and symbols used to sketch a border onto the single byte each is
    /// printed as.
    /// </summary>
    static readonly Dictionary<char, byte> _single_border_translation_table = new Dictionary<char, byte>
                                                                                {
                                                                                  {'-', 196},
                                                                                  {'|', 179},
                                                                                  {'+', 197},
                                                                                  {'F', 218},
                                                                                  {'L', 192},
                                                                                  {'J', 217},
                                                                                  {'7', 191},
                                                                                  {'T', 194},
                                                                                  {'W', 193},
                                                                                  {'E', 195},
                                                                                  {'3', 180},
                                                                                };

    static readonly Dictionary<char, byte> _double_border_translation_table = new Dictionary<char, byte>
                                                                                {
                                                                                  {'-', 196},
                                                                                };

    /// <summary>
    /// Characters found in the chosen table are replaced by their byte; any other character is sent
    /// as its low 8 bits. For example "F--7" with single set becomes 218, 196, 196, 191. With
    /// single false only '-' is translated.
    /// </summary>
    public void WriteBorder(string border_representation, bool single)
    {
      Dictionary<char, byte> trans_table = (single) ? _single_border_translation_table : _double_border_translation_table;
      List<byte> data = new List<byte>();

      foreach (char ch in border_representation)
      {
        if (trans_table.ContainsKey(ch))
          data.Add(trans_table[ch]);
        else
          data.Add((byte)ch);
      }

      Port.Write(data.ToArray(), 0, data.Count);
    }

    public void WriteBorder(string border_representation)
    {
      WriteBorder(border_representation, true);
    }

    /// <summary>
    /// Ends the border with a bare "\n" sent through Write, not through Port.WriteLine.
    /// </summary>
    public void WriteBorderLine(string border_representation, bool single)
    {
      WriteBorder(border_representation, single);
      Write("\n");
    }

    public void WriteBorderLine(string border_representation)
    {
      WriteBorderLine(border_representation, true);
    }


    /// <summary>
    /// Shared by every instance; it holds the printer that the canceling loop writes through.
    /// </summary>
    static SerialPrinter _printer = null;
    /// <summary>
    /// Volatile, so the loop sees the cleared flag when another thread stops it.
    /// </summary>
    static volatile bool _canceling_enabled = false;
    static Thread _canceling_thread = null;

    /// <summary>
    /// Sends a cancel every 400 ms until the flag is cleared; the flag is checked only between
    /// sleeps, so stopping can take up to about 400 ms.
    /// </summary>
    static void _canceling_runtine()
    {
      while (_canceling_enabled)
      {
        _printer.CancelPrint();
        Thread.Sleep(400);
      }
    }

    /// <summary>
    /// Does nothing for a null printer or a printer without a port. Otherwise it builds a second
    /// SerialPrinter on the same port and opens it.
    /// </summary>
    public static void StartCancelingThread(SerialPrinter printer)
    {
      if ((printer == null) || (printer.Port == null))
        return;

      _printer = new SerialPrinter(printer.Port);
      _printer.Open();

      _canceling_thread = new Thread(_canceling_runtine);
      _canceling_thread.Name = "PrinterAutoCancel thread";
      // A background thread does not keep the process alive if StopCancelingThread is never
      // called.
      _canceling_thread.IsBackground = true;
      // Set before Start so the loop does not see false and exit at once.
      _canceling_enabled = true;

      _canceling_thread.Start();
    }

    /// <summary>
    /// Clears the flag and then waits for the loop to end before clearing _printer, so the loop
    /// never runs CancelPrint on a null printer. The port itself is left open.
    /// </summary>
    public static void StopCancelingThread()
    {
      try
      {
        _canceling_enabled = false;

        if (_canceling_thread != null)
          _canceling_thread.Join();
      }
      catch (ThreadAbortException)
      {
      }

      _canceling_thread = null;
      _printer = null;
    }
  }
}
