/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using System;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class BackupTenantConfig //Version 3
  {
    public BackupTenantConfig()
    {

    }
  }
}
