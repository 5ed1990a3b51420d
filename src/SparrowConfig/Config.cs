/*
 * Reads the bundled Sparrow config XML into static fields, using the shared target tables, tag
 * names and paths declared beside it. Load fetches the text resource named in SCPaths and parses
 * it. It then reads the STORE, BUNDLE_VERSION and BUNDLE_VERSION_CODE elements found under the
 * root. The store is chosen by matching child element names against the AndroidStore values in
 * SCTargets. The fields keep their defaults until Load runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using static Sparrow;


namespace SparrowConfig
{
	public enum enTargetPlatform
	{
		GOOGLE = 0,
		AMAZON,
		NOKIAX,
		ANDROID_OTHER,
		WP8,
		IOS,		// needs no specific handling	
		W8			// needs no specific handling
	}

	public class SCTargets
	{
		/// <summary>
		/// Only the four Android targets have a store. Load looks for each store's enum name as a
		/// child of STORE, so WP8, IOS and W8 can never be chosen there.
		/// </summary>
		public static Dictionary<enTargetPlatform, AndroidStore> _targetStores		= new Dictionary<enTargetPlatform, AndroidStore>() {
			{ enTargetPlatform.AMAZON		,   AndroidStore.Amazon			} ,
			{ enTargetPlatform.GOOGLE		,	AndroidStore.GooglePlay		},
			{ enTargetPlatform.NOKIAX		,	AndroidStore.NokiaStore		},
			{ enTargetPlatform.ANDROID_OTHER,	AndroidStore.AndroidOther	}
		} ;

		public static Dictionary<enTargetPlatform, string> _buildNames	= new Dictionary<enTargetPlatform, string>() {
			{ enTargetPlatform.AMAZON		, "AmazonDroid"		},
			{ enTargetPlatform.GOOGLE		, "GoogleDroid"		},
			{ enTargetPlatform.NOKIAX		, "NokiaXDroid"		},
			{ enTargetPlatform.ANDROID_OTHER, "AndroidOther"	},
			{ enTargetPlatform.WP8			, "WP8"				},
			{ enTargetPlatform.IOS			, "IOS"				},
			{ enTargetPlatform.W8			, "W8"				},
		} ;
	}


	public class SCXMLTags
	{
		public static string CONFIG = "CONFIG";
		public static string STORE	= "STORE";
		public static string BUNDLE_ID = "BUNDLE_ID" ;
		public static string BUNDLE_VERSION = "BUNDLE_VERSION" ;
		public static string BUNDLE_VERSION_CODE = "BUNDLE_VERSION_CODE" ;
		public static string USE_BILLING = "USE_BILLING" ;
		public static string BUILD_NAME = "BUILD_NAME";
	}

	public class SCPaths
	{
		public static string BUILD_CONFIG_PATH			= "/../SparrowBuildConfig";		// this folder is outside of Unity's reach
		public static string BUILD_CONFIG_FILE			= "/SparrowBuildConfig.xml" ;

		/// <summary>
		/// Resources.Load takes a name relative to a Resources folder and without its extension, so
		/// this names the same asset as CONFIG_FILE.
		/// </summary>
		public static string CONFIG_RESOURCE_NAME		= "Sparrow/config";
		public static string CONFIG_FILE				= "/Resources/Sparrow/config.xml";
		public static string CONFIG_ASSET_PATH			= "Assets" + CONFIG_FILE ;
		public static string MANIFEST_TARGET_PATH		= "/Plugins/Android/AndroidManifest.xml";
	}
	

} // end namespace SparrowConfig




public class SparrowConfigIO
{

	public static AndroidStore _store ;
	public static string		_version ;
	public static int			_versionCode ;


	public static void Load ( )
	{	
		XDocument _configData	= null ;						// bundle config loaded from XML

		string	configText = (Resources.Load(SparrowConfig.SCPaths.CONFIG_RESOURCE_NAME) as TextAsset)	.ToString() ;
		_configData = XDocument.Parse(configText) ;


		// This default stays when STORE is absent or none of its children names a known store.
		_store = AndroidStore.GooglePlay ;
		XElement element = _configData.Root.Element ( SparrowConfig.SCXMLTags.STORE );

		if ( element != null ) 
		{
			foreach ( KeyValuePair<SparrowConfig.enTargetPlatform, AndroidStore> keyval in SparrowConfig.SCTargets._targetStores )
			{
				// An empty child named after the store is enough. For example,
				// <STORE><Amazon/></STORE> selects Amazon. If several children match, the one
				// enumerated last wins.
				if ( element.Element( keyval.Value.ToString() ) != null ) 
				{
					_store = keyval.Value ;
				}
			}
		}

		element = _configData.Root.Element ( SparrowConfig.SCXMLTags.BUNDLE_VERSION );
		// When the element is missing, _version keeps whatever value it already had.
		if ( element != null )
		{
			_version = element.Value ;
		}

		element = _configData.Root.Element ( SparrowConfig.SCXMLTags.BUNDLE_VERSION_CODE ) ;
		if ( element != null ) 
		{
			// If the text is not an integer, TryParse writes 0 to _versionCode.
			int.TryParse ( element.Value, out _versionCode ) ;
		}


	}
}



public interface MediaBrixAdEvents
{
	void OnStarted( string statusText );
	void OnAdRewardConfirmation( string zone );
	void OnAdUnavailable( string zone );
	void OnAdClosed( string zone );
	void OnAdReady( string zone );
};
