/*
 * Makes 填色方案 a drop-down in a property grid, listing the scheme names held in
 * ListData.colorSchemeKind at the time the list is opened.
 */
using System;
using System.ComponentModel;

namespace renvofen.micaps3
{
  public class colorScheNameConverter : StringConverter
  {
    public String[] colorScheme;

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      colorScheme = ListData.colorSchemeKind;
      return new StandardValuesCollection(colorScheme);
    }   

  }
}
