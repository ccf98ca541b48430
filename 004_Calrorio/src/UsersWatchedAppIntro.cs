/*
 * Serializable wrapper holding a list of UsersWatchedAppIntroEntity items.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class UsersWatchedAppIntro
{
  /// <summary>
  /// Starts empty, not null, when constructed.
  /// </summary>
  public List<UsersWatchedAppIntroEntity> items = new List<UsersWatchedAppIntroEntity>();
}
