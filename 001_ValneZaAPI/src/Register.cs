using System;

namespace ValneZa.API
{
  public class Register //Version 3
  {
    /// <summary>
    /// Numbers match Download.Type, so 22 must stay 22 in both.
    /// </summary>
    public enum Type //ProductNameType received
    {
      None = 0,
      DigitalSignageFree = 22,
    }

    public string sEmail { get; set; }
    public bool bRegister { get; set; }       //set true if registering trial
    public Type ProductNameType { get; set; }
  }
}
