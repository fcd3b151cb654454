namespace torneTec.PlatformObjects.LIN
{
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Defines a display class for frame identifier
  /// </summary>
  public class LINFrameIdentifierDisplay : IComparable
  {
    /// <summary>
    /// Frame identifier
    /// </summary>
    private int frameID;

    /// <summary>
    /// Initializes a new instance of the <see cref="LINFrameIdentifierDisplay"/> class.
    /// </summary>
    /// <param name="frameID">Frame identifier</param>
    public LINFrameIdentifierDisplay(int frameID)
    {
      this.frameID = frameID;
    }

    /// <summary>
    /// Gets or sets the frame identifier
    /// </summary>
    [Browsable(false)]
    public int FrameIdentifier
    {
      get
      {
        return this.frameID;
      }

      set
      {
        this.frameID = value;
      }
    }

    /// <summary>
    /// Gets a string representation of the frame identifier
    /// </summary>
    /// <returns>The frame identifier as string</returns>
    public override string ToString()
    {
      // Shows the identifier in decimal and in hex with at least two digits, for example 10 gives
      // "10 (0x0A)" and 60 gives "60 (0x3C)".
      return string.Format("{0} (0x{1:X2})", this.frameID, this.frameID);
    }

    /// <summary>
    /// Function for comparing two objects.
    /// </summary>
    /// <param name="obj">The other object.</param>
    /// <returns>An integer which indicates the relationship between.</returns>
    public int CompareTo(object obj)
    {
      // A null value sorts before every instance.
      if (obj == null)
      {
          return 1;
      }

      LINFrameIdentifierDisplay identifierDisplay = obj as LINFrameIdentifierDisplay;
      if (identifierDisplay != null)
      {
        // Ordering follows the numeric identifier only, so equal identifiers compare as equal.
        return this.FrameIdentifier.CompareTo(identifierDisplay.FrameIdentifier);
      }

      // Any other type cannot be compared and is rejected.
      throw new ArgumentException();
    }
  }
}
