using TalriNix.SDK;

public class QuitDialog
{

  public delegate void QuitDialogDelegate( bool result );

  /// <summary>
  /// Unlike the ad and article wrappers, this has no editor or initialization check.
  /// </summary>
  public static void show( QuitDialogDelegate callback )
  {
      Natives.showQuitDialog( callback_ = callback );
  }

  // Held so that the garbage collector keeps the delegate the native dialog calls back.
  private static QuitDialogDelegate callback_;
}
