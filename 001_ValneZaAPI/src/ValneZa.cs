/*
 * Produces starter configuration XML in three ways and defines the object models behind two of
 * them. GetEmpty writes the text by hand; GetEmpty2 fills a Configuration2 graph and serializes it
 * whole with XmlSerializer; GetEmpty3 builds an XmlDocument whose elements are filled from
 * ModelToXml fragments of Configuration3 parts, then returns it indented by Beautify. GetEmpty and
 * GetEmpty3 use a configuration root, and GetEmpty2 uses a Configuration2 root. No state is kept
 * between calls; inside Configuration2, Company2 holds a link to its parent so that its PbuCount
 * follows the Pbus list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ValneZa.API
{
  public class valneza
  {
    /// <summary>
    /// Serializes obj into an empty XmlDocument and returns only the inner XML of the root element,
    /// that is, the children without their wrapper, so the caller can place them under an element
    /// of its own name. The root is found by doc[name], so it must carry the type's short Name, as
    /// XmlSerializer names it by default; for Configuration3.Pbu that name is just Pbu. A null obj
    /// throws at GetType. Example: a Company3 with no Serial gives text holding
    /// &lt;Version&gt;1&lt;/Version&gt; and no Serial element, because null strings are left out.
    /// </summary>
    public string ModelToXml(object obj)
    {
      XmlDocument doc = new XmlDocument();
      // Registering only the empty prefix also keeps XmlSerializer from adding its default xsi and
      // xsd namespace declarations.
      XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

      //This line prevents empty xmlns attributes
      ns.Add("", "");

      // The writer commits its nodes to doc when it is closed at the end of this block, so doc is
      // read only afterwards.
      using (XmlWriter writer = doc.CreateNavigator().AppendChild())
      {
        new XmlSerializer(obj.GetType()).Serialize(writer, obj, ns);
      }
      String name = obj.GetType().Name;
      return doc[name].InnerXml;
    }

    /// <summary>
    /// Each child element is created here and its InnerXml set to a ModelToXml fragment, which
    /// parses the text into nodes under that element. Any exception is swallowed and "" is
    /// returned.
    /// </summary>
    public string GetEmpty3(string sComSerial, string sComKey) //Version 1
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration></configuration>");
        XmlElement root = doc.DocumentElement;

        // Company
        valneza.Configuration3.Company3 company = new valneza.Configuration3.Company3();
        company.Version = 1;
        // Company3 stores PbuCount exactly as assigned, so the 2 here is what matches the two Pbu
        // elements appended below.
        company.PbuCount = 2;
        // Named Company rather than Company3, because ModelToXml returns only the content of the
        // serialized element.
        XmlNode xmlNode0 = doc.CreateElement("Company");
        xmlNode0.InnerXml = ModelToXml(company);
        root.AppendChild(xmlNode0);

        // Pbu1
        valneza.Configuration3.Pbu pbu1 = new valneza.Configuration3.Pbu();
        pbu1.Serial = "XXX-PBU-SERIAL";
        XmlNode xmlNode1 = doc.CreateElement("Pbu1");
        xmlNode1.InnerXml = ModelToXml(pbu1);
        root.AppendChild(xmlNode1);

        // Pbu2
        valneza.Configuration3.Pbu pbu2 = new valneza.Configuration3.Pbu();
        pbu2.Serial = "YYY-PBU-SERIAL";
        XmlNode xmlNode2 = doc.CreateElement("Pbu2");
        xmlNode2.InnerXml = ModelToXml(pbu2);
        root.AppendChild(xmlNode2);

        return Beautify(doc);
      }
      catch (Exception)
      { }
      return "";
    }

    //Beautify
    private string Beautify(XmlDocument doc)
    {
      // Writes the whole document with two-space indentation per level and CRLF line breaks;
      // NewLineHandling.Replace also turns line breaks inside text into CRLF.
      StringBuilder sb = new StringBuilder();
      XmlWriterSettings settings = new XmlWriterSettings()
      {
        Indent = true,
        IndentChars = "  ",
        NewLineChars = "\r\n",
        NewLineHandling = NewLineHandling.Replace
      };
      using (XmlWriter writer = XmlWriter.Create(sb, settings))
      {
        doc.Save(writer);
      }
      // The builder is read only after the using block has closed the writer, so all buffered
      // output is in it.
      return sb.ToString();
    }

    /// <summary>
    /// With no namespaces passed, XmlSerializer adds xsi and xsd declarations, and because
    /// StringWriter reports UTF-16, the declaration says utf-16. Company.PbuCount is read at
    /// serialization time from Pbus, so the two entries added below make it 2. Any exception is
    /// swallowed and "" is returned.
    /// </summary>
    public string GetEmpty2(string sComSerial, string sComKey) //Version 2 XML serialised from C# class
    {
      try
      {
        valneza.Configuration2 conf = new valneza.Configuration2();
        conf.Company.Serial = sComSerial;
        conf.Company.Key = sComKey;

        //PBU 1
        valneza.Configuration2.Pbu pbu = new valneza.Configuration2.Pbu();
        pbu.Serial = "IZFDW-ESDRS-R3DNS-TOJN7-YGIQM";
        // The list keeps this reference, so the second entry needs a new Pbu rather than a changed
        // one.
        conf.Pbus.Add(pbu);

        //PBU 2
        pbu = new valneza.Configuration2.Pbu();
        pbu.Serial = "TEST-ESDRS-R3DNS-TOJN7-YGIQM";
        conf.Pbus.Add(pbu);

        using (System.IO.StringWriter writer = new System.IO.StringWriter())
        {
          // UpdateSen, UpdateMoh and UpdateAtt are still null, so the output has no elements for
          // them.
          var serializer = new System.Xml.Serialization.XmlSerializer(conf.GetType());
          serializer.Serialize(writer, conf);
          return writer.ToString();
        }
      }
      catch (Exception)
      { }
      return "";
    }

    //Equivilent to above serialisation
    public string GetEmpty(string sComSerial, string sComKey) //Version 1 XML Builder
    {
      // Writes a configuration root with one Company element holding Version 1 and the given
      // serial and key, and no Pbu entries. A null argument appends nothing, giving
      // <Serial></Serial>; for serial A and key B the lines read <Serial>A</Serial> and
      // <Key>B</Key>.
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      sb.AppendLine("<configuration>");
      sb.AppendLine("<Company>");
      sb.AppendLine("<Version>1</Version>");
      sb.Append("<Serial>"); sb.Append(sComSerial); sb.AppendLine("</Serial>");
      sb.Append("<Key>"); sb.Append(sComKey); sb.AppendLine("</Key>");
      sb.AppendLine("</Company>");
      sb.AppendLine("</configuration>");
      return sb.ToString();
    }

    //*****************************************************************************
    public class Configuration3 //Version 3
    {
      //Company
      public class Company3
      {
        /// <summary>
        /// Private, so XmlSerializer skips it; only the constructor that takes a Configuration3
        /// sets it.
        /// </summary>
        private Configuration3 c;

        /// <summary>
        /// The getter always returns 1 and the setter discards its value. Because of the empty
        /// setter, XmlSerializer, which skips read-only properties, still writes Version, and
        /// reading XML back leaves it at 1.
        /// </summary>
        public int Version { get { return 1; } set { } }
        public string Serial { get; set; }
        public string Key { get; set; }
        public int FiuCount { get; set; }
        public int PlaCount { get; set; }
        public int PbuCount { get; set; }
        public int SenCount { get; set; }
        public DateTime BackupUtc { get; set; }
        public DateTime EntryLastBackupUtc { get; set; }
        public string Name { get; set; }
        public bool ForceGetSettings { get; set; }

        public Company3() { }
        public Company3(Configuration3 c)
        {
          this.c = c;
        }
      }
      public Company3 Company;

      //UpdateSettings
      public class UpdateSet3
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public DateTime LastUtc { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public int Heartbeat { get; set; }
      }
      public UpdateSet3 UpdateSet;

      //UpdateSmdr
      public class UpdateSmdr3
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public int MaxRecords { get; set; }
        public int MaxFileSize { get; set; }
        public int MinFreeDisk { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateSmdr3 UpdateSmdr;

      //UpdateSen
      public class UpdateSen3
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public int MaxRecords { get; set; }
        public int MaxFileSize { get; set; }
        public int MinFreeDisk { get; set; }
        public DateTime LastUtc { get; set; }
      }
      /// <summary>
      /// The constructor creates no UpdateSen, UpdateMoh or UpdateAtt, so these stay null until
      /// assigned.
      /// </summary>
      public UpdateSen3 UpdateSen;

      //UpdateMoh
      public class UpdateMoh3
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateMoh3 UpdateMoh;

      //UpdateAtt
      public class UpdateAtt3
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateAtt3 UpdateAtt;

      //Proxy
      public class Proxy3
      {
        public bool Use { get; set; }
        public bool CachedCredentials { get; set; }
        public string Address { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public int Authentication { get; set; }
      }
      public Proxy3 Proxy;


      //Pbus
      public class Connection3
      {
        public string TcpPassword { get; set; }
        public string TcpUsername { get; set; }
      }
      public class Pbu
      {
        public DateTime LastRecord { get; set; }
        public string Serial { get; set; }
        public int PbxType { get; set; }
        public int SecurityDialed { get; set; }
        public Connection3 Connection { get; set; }
        public bool QueueSupport { get; set; }
        public bool FlushBuffer { get; set; }
        public DateTime LastDataUtc { get; set; }

        /// <summary>
        /// Connection is created with each Pbu, so its TcpUsername and TcpPassword can be set
        /// without a null check.
        /// </summary>
        public Pbu()
        {
          Connection = new Connection3();
        }
      }
      public Configuration3()
      {
        Company = new Company3(this);
        UpdateSet = new UpdateSet3();
        UpdateSmdr = new UpdateSmdr3();
        Proxy = new Proxy3();
      }
    }

    //*****************************************************************************
    public class Configuration2 //Version 2
    {
      //Company
      public class Company2
      {
        private Configuration2 c;

        /// <summary>
        /// Fixed at 2 in the same way that Company3.Version is fixed at 1.
        /// </summary>
        public int Version { get { return 2; } set { } }
        public string Serial { get; set; }
        public string Key { get; set; }
        public int FiuCount { get; set; }
        public int PlaCount { get; set; }
        public int SenCount { get; set; }
        public DateTime BackupUtc { get; set; }
        public DateTime EntryLastBackupUtc { get; set; }
        public string Name { get; set; }
        public bool ForceGetSettings { get; set; }

        /// <summary>
        /// Derived on every read: 0 when there is no parent or no Pbus list, otherwise the list's
        /// count; the setter discards values so that XmlSerializer still writes it. After GetEmpty2
        /// adds two Pbu entries it reads 2, while a Company2 made with the parameterless
        /// constructor has no parent and always reads 0.
        /// </summary>
        public int PbuCount
        {
          get
          {
            if (c == null)
            {
              return 0;
            }
            if (c.Pbus == null)
            {
              return 0;
            }
            return c.Pbus.Count;
          }
          set { }
        }

        public Company2() { }
        public Company2(Configuration2 c)
        {
          this.c = c;
        }
      }
      public Company2 Company;

      //UpdateSettings
      public class UpdateSet2
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public DateTime LastUtc { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public int Heartbeat { get; set; }
      }
      public UpdateSet2 UpdateSet;

      //UpdateSmdr
      public class UpdateSmdr2
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public int MaxRecords { get; set; }
        public int MaxFileSize { get; set; }
        public int MinFreeDisk { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateSmdr2 UpdateSmdr;

      //UpdateSen
      public class UpdateSen2
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public int MaxRecords { get; set; }
        public int MaxFileSize { get; set; }
        public int MinFreeDisk { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateSen2 UpdateSen;

      //UpdateMoh
      public class UpdateMoh2
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateMoh2 UpdateMoh;

      //UpdateAtt
      public class UpdateAtt2
      {
        public int MinInterval { get; set; }
        public int MaxInterval { get; set; }
        public DateTime LastUtc { get; set; }
      }
      public UpdateAtt2 UpdateAtt;

      //Proxy
      public class Proxy2
      {
        public bool Use { get; set; }
        public bool CachedCredentials { get; set; }
        public string Address { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public int Authentication { get; set; }
      }
      public Proxy2 Proxy;


      //Pbus
      public class Connection2
      {
        public string TcpPassword { get; set; }
        public string TcpUsername { get; set; }
      }
      public class Pbu
      {
        public DateTime LastRecord { get; set; }
        public string Serial { get; set; }
        public int PbxType { get; set; }
        public int SecurityDialed { get; set; }
        public Connection2 Connection { get; set; }
        public bool QueueSupport { get; set; }
        public bool FlushBuffer { get; set; }
        public DateTime LastDataUtc { get; set; }

        public Pbu()
        {
          Connection = new Connection2();
        }
      }
      /// <summary>
      /// The initializer runs before the constructor body, so Company2(this) and PbuCount see an
      /// empty list, not null; XmlSerializer writes it as a Pbus element with one Pbu child per
      /// entry.
      /// </summary>
      public List<Pbu> Pbus = new List<Pbu>();
      public Configuration2()
      {
        Company = new Company2(this);
        UpdateSet = new UpdateSet2();
        UpdateSmdr = new UpdateSmdr2();
        Proxy = new Proxy2();
      }
    }
  }
}
