using TalriNix.SDK;

public class QuitDialog
{

  public delegate void QuitDialogDelegate( bool result );

  /// <summary>
  /// Unlike the ad and article wrappers, this has no editor or initialization check.
  /// </summary>
  public static void show( QuitDialogDelegate callback )
  {
      Natives.showQuitDialog( callback );
  }
}
