/*
 * Declares an attribute that tags a member with an ActionProperties value, given either to the
 * constructor or through PropertyName.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions
{
  public class UpdatablePropertyAttribute : Attribute
  {
    public ActionProperties PropertyName { get; set; }

    public UpdatablePropertyAttribute()
    {
    }

    public UpdatablePropertyAttribute(ActionProperties name)
    {
      this.PropertyName = name;
    }
  }
}
