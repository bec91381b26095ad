/*
 * Reads the device country code through Android's java.util.Locale at Awake, stores it in
 * PlayerPrefs, and matches it against ERegion names to pick per-region trailer and website
 * strings. The two properties index the arrays with the region value minus one, because the arrays
 * have no Unknown entry. Unknown is clamped to the first entry. DetermineRegion also saves the
 * code under "Reg", where CA is stored as US.
 */
using UnityEngine;


public class Region : MonoBehaviour
{
    /// <summary>
    /// Array order must follow this enum: region value n, counting US as 1, reads index n - 1.
    /// Count is only the loop bound.
    /// </summary>
    enum ERegion
    {
        Unknown,
        US,
        CA,
        AU,
        GB,
        BE, //Belgium
        NZ, //New Zealand
        ES,
        MX,
        HK, //Hong Kong
        CN,
        TW,
        TH, //Thailand
        JP, //Japan
        BR,
        FR,
        DE,
        NL, //Netherlands
        IT,
        RU,
        CH,
        AR,
        BO, //Bolivia
        CL,
        CO,
        PA,
        PR,
        UY,
        VE,
        PE,

        Count
    }

    // ERegion Private Vars
    [SerializeField]
    private ERegion m_editorRegion = ERegion.Unknown;
    /// <summary>
    /// Left at Unknown (0) when no enum name matches the stored code.
    /// </summary>
    private ERegion m_currentRegion;

    private const string PPID_Region = "Region";

    public static Region instance
    {
        get;
        private set;
    }

    readonly string[] ViewTrailerStrings =
    {
        "https://youtu.be/NhWg7AQLI_8", //[US]
        "https://youtu.be/NhWg7AQLI_8", //[CA]
        "https://youtu.be/NhWg7AQLI_8", //[AU]
        "https://www.youtube.com/watch?v=CPAPzOB2Lbg", //[GB]
        "https://youtu.be/NhWg7AQLI_8", //[BE]
        "https://youtu.be/NhWg7AQLI_8", //[NZ]
        "https://youtu.be/NhWg7AQLI_8", //[ES]
        "https://youtu.be/NhWg7AQLI_8", //[MX]
        "https://youtu.be/NhWg7AQLI_8", //[HK]
        "https://youtu.be/NhWg7AQLI_8", //[CN]
        "https://youtu.be/NhWg7AQLI_8", //[TW]
        "https://youtu.be/NhWg7AQLI_8", //[TH]
        "https://youtu.be/NhWg7AQLI_8", //[JP]
        "https://youtu.be/NhWg7AQLI_8", //[BR]
        "https://youtu.be/NhWg7AQLI_8", //[FR]
        "https://youtu.be/NhWg7AQLI_8", //[DE]
        "https://youtu.be/NhWg7AQLI_8", //[NL]
        "https://youtu.be/NhWg7AQLI_8", //[IT]
        "https://youtu.be/NhWg7AQLI_8", //[RU]
        "https://youtu.be/NhWg7AQLI_8", //[CH]
        "https://youtu.be/NhWg7AQLI_8", //[AR]
        "https://youtu.be/NhWg7AQLI_8", //[BO]
        "https://youtu.be/NhWg7AQLI_8", //[CL]
        "https://youtu.be/NhWg7AQLI_8", //[CO]
        "https://youtu.be/NhWg7AQLI_8", //[PA]
        "https://youtu.be/NhWg7AQLI_8", //[PR]
        "https://youtu.be/NhWg7AQLI_8", //[UY]
        "https://youtu.be/NhWg7AQLI_8", //[VE]
        "https://youtu.be/NhWg7AQLI_8", //[PE]

    };

    // VisitWebsite
    readonly string[] VisitWebsiteStrings =
    {
        "http://film.promo.example", //[US]
        "http://film.promo.example", //[CA]
        "http://au.promo.example", //[AU]
        "https://uk.promo.example/movie", //[GB]
        "https://be.promo.example", //[BE]
        "http://nz.promo.example", //[NZ]
        "http://sites.promo.example/es/", //[ES]
        "http://sites.promo.example/es/", //[MX]
        "http://asia.promo.example", //[HK]
        "http://asia.promo.example", //[CN]
        "http://asia.promo.example", //[TW]
        "http://sites.promo.example/th/", //[TH]
        "http://jp.promo.example", //[JP]
        "http://br.promo.example", //[BR]
        "https://fr.promo.example", //[FR]
        "http://de.promo.example", //[DE]
        "http://nl.promo.example", //[NL]
        "http://it.promo.example/", //[IT]
        "http://ru.promo.example", //[RU]
        "http://asia.promo.example", //[CH]
        "http://latam.promo.example/", //[AR]
        "http://latam.promo.example/", //[BO]
        "http://latam.promo.example/", //[CL]
        "http://latam.promo.example/", //[CO]
        "http://latam.promo.example/", //[PA]
        "http://latam.promo.example/", //[PR]
        "http://latam.promo.example/", //[UY]
        "http://latam.promo.example/", //[VE]
        "http://latam.promo.example/", //[PE]
    };

    void Awake( )
    {
        Debug.Log( "regiondetectionstarted" );

        instance = this;

        GetAndroidRegion( );

        DetermineRegion( );
    }

    private void GetAndroidRegion( )
    {
        AndroidJavaClass jclass = new AndroidJavaClass( "java.util.Locale" );
        AndroidJavaObject jLocale = jclass.CallStatic<AndroidJavaObject>( "getDefault" );
        // getCountry returns the default locale's country code, such as "GB", or an empty string.
        string localeID = jLocale.Call<string>( "getCountry" );

        // Overwritten on every launch, so DetermineRegion always sees this launch's locale.
        PlayerPrefs.SetString( PPID_Region, localeID );
    }

    private void DetermineRegion( )
    {
        // Upper-cased to match the enum names exactly.
        string currentRegion = PlayerPrefs.GetString( PPID_Region ).ToUpper();

        // Starts at US to skip Unknown and stops at the first name that matches.
        for ( ERegion thisRegion = ERegion.US; thisRegion < ERegion.Count; thisRegion++ ) {
            if ( thisRegion.ToString( ) == currentRegion ) {
                m_currentRegion = thisRegion;
                break;
            }
        }
        // The raw code is saved first. For example, "CA" is stored and then replaced by "US"
        // below.
        PlayerPrefs.SetString( "Reg", currentRegion );
        if ( m_currentRegion == ERegion.US || m_currentRegion == ERegion.CA ) {
            PlayerPrefs.SetString( "Reg", "US" );
            Debug.Log( "Region is US or Canada" );
        }

        Debug.Log( m_currentRegion );
    }

    private void SetLanguage( )
    {
        switch ( m_currentRegion ) {
            case ERegion.US:
            case ERegion.AU:
            case ERegion.GB:
            case ERegion.NZ:
            case ERegion.DE:
                break;
            case ERegion.FR:
            case ERegion.CH:
                break;
            case ERegion.ES:
                break;
            case ERegion.MX:
                break;
            case ERegion.HK:
                break;
            case ERegion.CN:
                break;
            case ERegion.TW:
                break;
            case ERegion.TH:
                break;
            case ERegion.JP:
                break;
            case ERegion.BE:
            case ERegion.NL:
                break;
            case ERegion.IT:
                break;
            case ERegion.RU:
                break;
            case ERegion.BR:
            case ERegion.AR:
            case ERegion.BO:
            case ERegion.CL:
            case ERegion.CO:
            case ERegion.PA:
            case ERegion.PR:
            case ERegion.UY:
            case ERegion.VE:
            case ERegion.PE:
                break;
        }
    }

    // RegionString corresponding to 'currentRegion'
    public string viewTrailerString
    {
        get
        {
            // GB is 4, so it reads index 3. Unknown is 0, and -1 clamps to 0, the US entry.
            return ViewTrailerStrings[Mathf.Max( ( int ) m_currentRegion - 1, 0 )];
        }
    }

    public string visitWebsiteString
    {
        get
        {
            // Indexed the same way as viewTrailerString.
            return VisitWebsiteStrings[Mathf.Max( ( int ) m_currentRegion - 1, 0 )];
        }
    }

}
