using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Pelbenor
{
  /// <summary>
  /// Channel layout from the profile: one element character per channel, where the character's
  /// position is the channel number.
  /// </summary>
  public class Channel
  {
    public enum Element
    {
      C,
      X,
      S,
      O,
      N,
      H,
      T,
      W,
      K
    }

    public const char Empty = ' ';
    public const char C = 'C';
    public const char X = 'X';
    public const char S = 'S';
    public const char O = 'O';
    public const char N = 'N';
    public const char H = 'H';
    public const char T = 'T';
    public const char W = 'W';
    public const char K = 'K';

    /// <summary>
    /// Get channel instance from profile file.
    /// </summary>
    public static Channel Instance => Profile.Instance.Channels;

    /// <summary>
    /// Empty comes first, and a blank in the channel string counts as a configured element.
    /// </summary>
    public static char[] Elements => new char[] { Empty, C, X, S, O, N, H, T, W, K };

    /// <summary>
    /// Channel setting (Element).
    /// </summary>
    [XmlAttribute]
    public string Channels
    {
      get => _channels;
      set => _channels = value;
    }

    /// <summary>
    /// Get the number of channels.
    /// </summary>
    public int Count => _channels.Length;

    /// <summary>
    /// Validity of the channel number. 
    /// </summary>
    /// <param name="channel">Channel number.</param>
    /// <returns>True if channel is valid.</returns>
    public bool IsChannel(int channel)
    {
      return channel >= 0 && channel < Count;
    }

    /// <summary>
    /// Get channel element (C, X, S, O, T, N, H, W, K, ' ').
    /// </summary>
    /// <param name="channel">Channel number.</param>
    /// <returns>Channel element.</returns>
    public char ChannelElement(int channel)
    {
      return _channels[channel];
    }

    /// <summary>
    /// Get channel name (C, X, S, O, T, N, H, H (Low), H (High), W,  W (Low), W (High)).
    /// </summary>
    /// <param name="channel">Channel number.</param>
    /// <returns>Channel name.</returns>
    public string ChannelName(int channel)
    {
      // c counts the channels carrying the same element, and n is this channel's position among
      // them. With two or more, the first is named Low and the rest High; for example "CCS" gives
      // Carbon Low, Carbon High, Sulphur.
      char element = _channels[channel];
      int c = 0;
      int n = 0;
      for (int i = 0; i < Count; i++)
      {
        if (_channels[i] == element)
        {
          if (i == channel) n = c;
          c++;
        }
      }
      string name = null;
      switch (element)
      {
        // C and X share the Carbon name.
        case Channel.C:
        case Channel.X:
          name = "Carbon";
          break;
        case Channel.S:
          name = "Sulphur";
          break;
        case Channel.O:
          name = "Oxygen";
          break;
        case Channel.N:
          name = "Nitrogen";
          break;
        case Channel.H:
          name = "Hydrogen";
          break;
        case Channel.T:
          name = "NH";
          break;
        case Channel.W:
          name = "Water";
          break;
        case Channel.K:
          name = "CO2";
          break;
        // A blank channel or any other character throws.
        default:
          throw new Exception("Unknown channel name: " + element);
      }
      if (c > 1)
      {
        return n == 0 ? Msg.GetValue(typeof(Msg.Channel.Low), name) : Msg.GetValue(typeof(Msg.Channel.High), name);
      }
      else
      {
        return Msg.GetValue(typeof(Msg.Channel), name);
      }
    }

    /// <summary>
    /// Get default color for channel (0=Blue, 1=Black, 2=Yellow, 3=Red)
    /// </summary>
    public Color DefaultColor(int channel)
    {
      // Chosen by channel position, not by element; channels past 3 get white.
      switch (channel)
      {
        case 0: return Color.Blue;
        case 1: return Color.Black;
        case 2: return Color.Yellow;
        case 3: return Color.Red;
        default: return Color.White;
      }
    }

    /// <summary>
    /// Null until Channels is set; Count, IsElement, ChannelName and ChannelOfElement throw until
    /// then.
    /// </summary>
    private string _channels = null;

    /// <summary>
    /// Channel with element
    /// </summary>
    /// <param name="element">Channel element (C, X, S, O, T, N, H, W or K)</param>
    /// <returns>True if the channel exists in the current configuration.</returns>
    public bool IsElement(char element)
    {
      return _channels.IndexOf(element) != -1;
    }

    /// <summary>
    /// Channel with element
    /// </summary>
    /// <param name="element">Channel elements (C, X, S, O, T, N, H, W or K)</param>
    /// <returns>True if any of the characters of the string is in the channel</returns>
    public bool IsElement(string element)
    {
      // True if any character of the string is configured; an empty string gives false.
      string str = element;
      foreach (char c in str)
      {
        if (_channels.IndexOf(c) != -1)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Get channel number for element (C, X, S, O, T, N, H, W or K)
    /// </summary>
    public int ChannelOfElement(char element)
    {
      // Returns the first channel holding the element, or -1 if none does.
      return _channels.IndexOf(element);
    }
  }
}
