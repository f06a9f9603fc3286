/*
 * Stores a resize style and three color values, for the normal, hover and pressed states, behind
 * the property overrides of AppearanceBase. Each getter returns its field, and each setter stores
 * the value with no other effect.
 */
namespace talvira
{
  internal class AppearanceSet : AppearanceBase
  {
    #region Private members

    private ResizeMode _style;
    private ColorValue _normalState;
    private ColorValue _hoverState;
    private ColorValue _pressedState;

    #endregion

    #region Construction

    /// <summary>
    /// Factory method with the same effect as the public parameterless constructor; all fields
    /// start at their default values.
    /// </summary>
    public static AppearanceSet Create()
    {
      return new AppearanceSet();
    }

    public AppearanceSet()
    {
    }

    #endregion

    #region Public methods

    public override ResizeMode Style
    {
      get
      {
        return _style;
      }
      set
      {
        if (_style != value)
          _style = value;
      }
    }

    public override ColorValue NormalState
    {
      get
      {
        return _normalState;
      }
      set
      {
        _normalState = value;
      }
    }

    public override ColorValue HoverState
    {
      get
      {
        return _hoverState;
      }
      set
      {
        _hoverState = value;
      }
    }

    public override ColorValue PressedState
    {
      get
      {
        return _pressedState;
      }
      set
      {
        _pressedState = value;
      }
    }

    #endregion
  }
}
