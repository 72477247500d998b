/*
 * Guards the one-time setup of the native server ad and its play and stop calls. In the editor, or
 * before Core is initialized, every method returns quietly; otherwise play and stop throw unless
 * init has run.
 */
using System;

using TalriNix.SDK;

namespace TalriNix.SDK
{
  public class ServerAD
  {
    public enum MoveType
    {
      FROM_TOP,
      FROM_BOTTOM,
      FROM_LEFT_TOP,
      FROM_LEFT_BOTTOM,
      FROM_RIGHT_TOP,
      FROM_RIGHT_BOTTOM
    };

    public enum Align
    {
      LEFT,
      RIGHT,
      CENTER,
    };

    public static void init( int move_type, int align, int x, int y )
    {
      if( UnityEngine.Application.isEditor )
        return;

      if( ! Core.initialized() )
        return;

      // A second init is ignored, so the first move type, align and position stay in effect.
      if( initialized_ )
        return;

      Natives.serverADInit( move_type, align, x, y );
      initialized_ = true;
    }

    public static void play()
    {
      if( UnityEngine.Application.isEditor )
        return;

      if( ! Core.initialized() )
        return;

      if( ! initialized_ )
        throw new System.Exception( "[ServerAD::play] Server AD was not inited!!!" );
      
      Natives.serverADPlay();
    }

    public static void stop()
    {
      if( UnityEngine.Application.isEditor )
        return;

      if( ! Core.initialized() )
        return;

      if( ! initialized_ )
        throw new System.Exception( "[ServerAD::stop] Server AD was not inited!!!" );
      
      Natives.serverADStop();
    }

    /// <summary>
    /// Set only after the native init call returns.
    /// </summary>
    static bool initialized_ = false;
  }
}
