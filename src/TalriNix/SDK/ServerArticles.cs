/*
 * Guards the setup of native server articles and the showing or hiding of their button, always for
 * index 0. In the editor, or before Core is initialized, each method returns quietly; otherwise
 * showButton and hideButton throw if init has not run.
 */
using System;

using TalriNix.SDK;

namespace TalriNix.SDK
{
  public class ServerArticles
  {
    /// <summary>
    /// Each value is a separate bit, so values can be combined with |; for example, LEFT | TOP is
    /// 20.
    /// </summary>
    public enum Anchor
    {
      NONE = 0,
      CENTER = 1,
      VCENTER = 2,
      LEFT = 4,
      RIGHT = 8,
      TOP = 16,
      BOTTOM = 32,
    };

    public static void init()
    {
      if( UnityEngine.Application.isEditor )
        return;

      if( ! Core.initialized() )
        return;

      if( initialized_ )
        return;

      Natives.serverArticlesInit( 0 );
      initialized_ = true;
    }

    public static void showButton( int x, int y, int anchor )
    {
      if( UnityEngine.Application.isEditor )
        return;

      if( ! Core.initialized() )
        return;

      if( ! initialized_ )
        throw new System.Exception( "[ServerArticles::showButton] Server srticles was not inited!!!" );

      Natives.serverArticlesShowButton( 0, x, y, anchor );
    }

    public static void hideButton()
    {
      if( UnityEngine.Application.isEditor )
        return;

      if( ! Core.initialized() )
        return;

      if( ! initialized_ )
        throw new System.Exception( "[ServerArticles::hideButton] Server srticles was not inited!!!" );

      Natives.serverArticlesHideButton( 0 );
    }

    /// <summary>
    /// Public, so code outside the class can read or change it.
    /// </summary>
    public static bool initialized_ = false;
  }
}
