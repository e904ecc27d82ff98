/*
 * Stores proxy settings in plain fields and turns them into a System.Net.WebProxy on demand.
 * Callers set UseProxy, Address, the credential fields and AuthType first. GetProxy reads them all
 * at call time and keeps its result in the proxy field.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace ValneZa.Lib
{
	public class Proxy
	{
		public enum AuthenticationType
		{
			None,
			Basic,
			Digest,
			Kerberos,
			Negotiate,
			NTLM,
			Passport
		}

		private bool	bUseCachedCredentials;
		private bool	bUseProxy;
		private string	sAddress			= "";
		private string	sUsername			= "";
		private string	sPassword			= "";
		private string	sDomain				= "";

		/// <summary>
		/// Negotiate is the default scheme; GetProxy uses its name string as the credential cache
		/// key.
		/// </summary>
		private AuthenticationType	eAuthenticationType = AuthenticationType.Negotiate;

		private System.Net.WebProxy	proxy;

		public bool UseCachedCredentials
		{
			get
			{
				return bUseCachedCredentials;
			}
			set
			{
				bUseCachedCredentials = value;
			}
		}

		public bool UseProxy
		{
			get
			{
				return bUseProxy;
			}
			set
			{
				bUseProxy = value;
			}
		}

		public string Address
		{
			get
			{
				return sAddress;
			}
			set
			{
				sAddress = value;
			}
		}

		public string Username
		{
			get
			{
				return sUsername;
			}
			set
			{
				sUsername = value;
			}
		}

		public string Password
		{
			get
			{
				return sPassword;
			}
			set
			{
				sPassword = value;
			}
		}

		public string Domain
		{
			get
			{
				return sDomain;
			}
			set
			{
				sDomain = value;
			}
		}

		public AuthenticationType AuthType
		{
			get
			{
				return eAuthenticationType;
			}
			set
			{
				eAuthenticationType = value;
			}
		}



		/// <summary>
		/// Builds a new WebProxy on each call while UseProxy is set. When it is not set, it returns
		/// whatever an earlier call stored, which is null if no call has built one.
		/// </summary>
		public WebProxy GetProxy()
		{
			if (bUseProxy)
			{
				// The true argument bypasses the proxy for local addresses. An Address that is not
				// a valid URI makes this constructor throw.
				proxy = new WebProxy(sAddress.Trim(), true);
				if (bUseCachedCredentials)
				{
					proxy.Credentials = CredentialCache.DefaultCredentials;
				}
				else
				{
					NetworkCredential credential = null;
					// Domain is used only when username and password are also non-empty. If either
					// of those two is empty, an empty NetworkCredential is used instead.
					if(sUsername != "" && sPassword != "" && sDomain != "")
					{
						credential = new NetworkCredential(sUsername, sPassword, sDomain);
					} 
					else if (sUsername != "" && sPassword != "") 
					{
						credential = new NetworkCredential(sUsername, sPassword); 
					} 
					else 
					{
						credential = new NetworkCredential(); 
					}

					if (credential != null)
					{
						CredentialCache cache = new CredentialCache(); 
						// Keys the credential by the proxy's URI and the AuthType name, e.g.
						// "Negotiate", so the cache offers it only for that scheme.
						cache.Add(new Uri(proxy.Address.ToString()), eAuthenticationType.ToString(), credential); 
						proxy.Credentials = cache; 
					}
					

				}
			}
			return proxy;
		}
	}
}
