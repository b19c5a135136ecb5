/*
 * Bridges control-system signals to a single SonyTV object held in G_TV, which every handler
 * shares. LogosSplusInitialize builds the inputs, outputs and parameters and attaches the
 * handlers, LogosSimplSharpInitialize creates G_TV, and FunctionMain then hooks the result
 * callback, starts the TV with the four parameters and reports registration. Pushes list the TV's
 * apps onto up to 50 title and icon outputs, launch one of them, or terminate apps, and a serial
 * input sets a custom app. Command outcomes return through ONCOMMANDRESULT, which pulses a success
 * or failure output and shows the message. Signal arrays are numbered from 1, while the TV's app
 * list is indexed from 0.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Amib.Threading.Internal;
using Zenvatix.SimplSharp.Sony;

namespace UserModule_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0
{
    /// <summary>
    /// Every event handler here runs inside a try block whose catch and finally pass to the base
    /// class handlers, and each returns the module itself.
    /// </summary>
    public class UserModuleClass_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0 : SplusObject
    {
        private const uint TERMINATEAPPS__DigitalInput__ = 0u;
        private const uint GETAPPS__DigitalInput__ = 1u;
        /// <summary>
        /// SETAPP is a 50-wide array, so it takes digital inputs 2 through 51.
        /// </summary>
        private const uint SETAPP__DigitalInput__ = 2u;
        private const uint SETCUSTOMAPPURI__DOLLAR____AnalogSerialInput__ = 0u;
        private const uint ISREGISTERED__DigitalOutput__ = 0u;
        private const uint REQUESTOK__DigitalOutput__ = 1u;
        private const uint REQUESTFAILED__DigitalOutput__ = 2u;
        private const uint APPCOUNT__POUND____AnalogSerialOutput__ = 0u;
        private const uint REQUESTFEEDBACK__DOLLAR____AnalogSerialOutput__ = 1u;
        /// <summary>
        /// The title array takes string outputs 2 through 51, and the icon array starts right after
        /// it at 52, so 52 through 101.
        /// </summary>
        private const uint APPTITLE__DOLLAR____AnalogSerialOutput__ = 2u;
        private const uint APPICONURI__DOLLAR____AnalogSerialOutput__ = 52u;
        /// <summary>
        /// Parameter numbers are separate from the signal numbers and begin at 10.
        /// </summary>
        private const uint TVADDRESS__Parameter__ = 10u;
        private const uint TVPORT__Parameter__ = 11u;
        private const uint OFFLINEKEY__Parameter__ = 12u;
        private const uint PRESHAREDKEY__Parameter__ = 13u;

        private DigitalInput TERMINATEAPPS;
        private DigitalInput GETAPPS;
        private InOutArray<DigitalInput> SETAPP;
        private StringInput SETCUSTOMAPPURI__DOLLAR__;
        private DigitalOutput ISREGISTERED;
        private DigitalOutput REQUESTOK;
        private DigitalOutput REQUESTFAILED;
        private AnalogOutput APPCOUNT__POUND__;
        private StringOutput REQUESTFEEDBACK__DOLLAR__;
        private InOutArray<StringOutput> APPTITLE__DOLLAR__;
        private InOutArray<StringOutput> APPICONURI__DOLLAR__;
        private StringParameter TVADDRESS;
        private UShortParameter TVPORT;
        private StringParameter OFFLINEKEY;
        private StringParameter PRESHAREDKEY;
        private SonyTV G_TV;
        private SplusNVRAM _SplusNVRAM;

        /// <summary>
        /// Reads the registration state once and copies it to ISREGISTERED. Only a return value of
        /// exactly 1 counts as registered, and any other value drives the output low. Its one call
        /// is at the end of FunctionMain, so in this code the output shows the state right after
        /// Initialise.
        /// </summary>
        private void SETREGISTERED ( SplusExecutionContext __context__ )
        {
            __context__.SourceCodeLine = 139;
            if ( Functions.TestForTrue ( Functions.BoolToInt ( G_TV.IsRegistered() == 1 ) ) )
                {
                __context__.SourceCodeLine = 141;
                ISREGISTERED  .Value = (ushort) ( 1 ) ;
                return;
                }
            
            __context__.SourceCodeLine = 144;
            ISREGISTERED  .Value = (ushort) ( 0 ) ;
        }

        /// <summary>
        /// Hands the request straight to the library and sets no output itself.
        /// </summary>
        object TERMINATEAPPS_OnPush_1(Object __EventInfo__)
        { try { SignalEventArgs e = (SignalEventArgs)__EventInfo__; 
            SplusExecutionContext __context__ = SplusThreadStartCode(e);
            
            __context__.SourceCodeLine = 179;
            G_TV.TerminateApps();
            
        
        
        } catch(Exception e) { ObjectCatchHandler(e); } finally { ObjectFinallyHandler( __EventInfo__ ); }
        return this;
            
        }
        
    /// <summary>
    /// Asks the TV for its app list, then copies each entry's title and icon URI to the outputs
    /// with the same 1-based position.
    /// </summary>
    object GETAPPS_OnPush_0( Object __EventInfo__ )
    { try { SignalEventArgs e = (SignalEventArgs)__EventInfo__; 
        SplusExecutionContext __context__ = SplusThreadStartCode(e);
        
        ushort I = 0;
        
        // Working buffers of 50 and 200 characters that each value passes through before it
        // reaches its output.
        CrestronString TEMPTITLE;
        TEMPTITLE  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 50, this );
        
        CrestronString TEMPURI;
        TEMPURI  = new CrestronString( CrestronStringEncoding.eEncodingASCII, 200, this );
        
        
        __context__.SourceCodeLine = 161;
        G_TV.GetApps();
        __context__.SourceCodeLine = 163;
        // The count drives the loop below and is capped at the 50 title and icon outputs. A count
        // of 0 runs no pass, and titles and icons from an earlier listing stay on their outputs
        // because nothing clears them.
        APPCOUNT__POUND__ .Value = (ushort) (Math.Min( G_TV.AppCount(), 50 ));
        __context__.SourceCodeLine = 165;
        ushort __FN_FORSTART_VAL__1 = (ushort) (1);
        ushort __FN_FOREND_VAL__1 = (ushort)APPCOUNT__POUND__  .Value;
        int __FH_FORSTEP_VAL__1 = (int)1;        
        for ( I  = __FN_FORSTART_VAL__1; (__FH_FORSTEP_VAL__1 > 0) ? ( (I  >= __FN_FORSTART_VAL__1) && (I  <= __FN_FOREND_VAL__1) ) : ( (I  <= __FN_FORSTART_VAL__1) && (I  >= __FN_FOREND_VAL__1) ) ; I  += (ushort)__FH_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 167;
            // Appending an empty string turns the library's return value into a plain string for
            // the buffer.
            TEMPTITLE  .UpdateValue ( G_TV.GetAppTitle( (ushort)( I - 1) ) + "")  ; 
            __context__.SourceCodeLine = 168;
            APPTITLE__DOLLAR__ [ (int)(I)]  .UpdateValue ( TEMPTITLE  ) ; 
            __context__.SourceCodeLine = 170;
            TEMPURI  .UpdateValue ( G_TV.GetAppIcon( (ushort)( I - 1) ) + "")  ; 
            __context__.SourceCodeLine = 171;
            APPICONURI__DOLLAR__ [ (int)(I)]  .UpdateValue ( TEMPURI  ) ; 
            __context__.SourceCodeLine = 165;
            }
        
        
    
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler( __EventInfo__ ); }
    return this;
    
    }
    
    /// <summary>
    /// All 50 SETAPP inputs share this handler, so the pushed input is found from the event rather
    /// than from the handler.
    /// </summary>
    object SETAPP_OnPush_2(Object __EventInfo__)
    { try { SignalEventArgs e = (SignalEventArgs)__EventInfo__; 
        SplusExecutionContext __context__ = SplusThreadStartCode(e);
        
        ushort I = 0;
        
        
        __context__.SourceCodeLine = 186;
        // The returned position is 1-based, and it lines up with the title and icon slots filled
        // by GETAPPS_OnPush_0.
        I = (ushort) (Functions.GetLastModifiedArrayIndex( e ));
        __context__.SourceCodeLine = 188;
        // Subtracting 1 turns the position into the library's 0-based app index. Pushing SETAPP[3]
        // selects app 2, the app whose title went to APPTITLE[3].
        G_TV.SetActiveApp( (ushort)( I - 1) ) ;
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler( __EventInfo__ ); }
    return this;
    
    }
    
    /// <summary>
    /// Runs on every change of the serial input and passes its full current text, up to the input's
    /// 200 characters, to the library.
    /// </summary>
    object SETCUSTOMAPPURI__DOLLAR___OnChange_3(Object __EventInfo__)
    { try { SignalEventArgs e = (SignalEventArgs)__EventInfo__; 
        SplusExecutionContext __context__ = SplusThreadStartCode(e);
        
        
        __context__.SourceCodeLine = 193;
        G_TV.SetCustomApp( SETCUSTOMAPPURI__DOLLAR__ .ToString()) ;
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler( __EventInfo__ ); }
    return this;
    
    }
    
     /// <summary>
     /// Callback that the SonyTV object calls with a message and a result code. It starts its own
     /// delegate-thread context, because it is entered from the library and not from a signal
     /// event.
     /// </summary>
     public void ONCOMMANDRESULT ( SimplSharpString MSG, ushort RESULT ) 
        { 
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 199;
            // Only a code of 1 counts as success, and any other value pulses REQUESTFAILED.
            if ( Functions.TestForTrue  ( Functions.BoolToInt ( RESULT == 1 ) ) ) 
                {
                __context__.SourceCodeLine = 201;
                // A pulse of 50 on the success output, so it rises briefly and falls back without
                // being held high.
                Functions.Pulse ( 50, REQUESTOK ) ; 
                }
            
            else 
                {
                __context__.SourceCodeLine = 205;
                Functions.Pulse ( 50, REQUESTFAILED ) ; 
                }
            
            __context__.SourceCodeLine = 208;
            // The message is written after the pulse in both branches, so REQUESTFEEDBACK always
            // holds the text of the most recent result.
            REQUESTFEEDBACK__DOLLAR__  .UpdateValue ( MSG.ToString()  ) ; 
            
        
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// Startup sequence. It runs once, after the signal and SIMPL# objects have been created.
    /// </summary>
    public override object FunctionMain (  object __obj__ ) 
        { 
        try
        {
            SplusExecutionContext __context__ = SplusFunctionMainStartCode();
            
            __context__.SourceCodeLine = 222;
            
            // Waits until initialisation has finished, so the parameter values read below are in
            // place.
            WaitForInitializationComplete();
            __context__.SourceCodeLine = 223;
            // The callback is assigned before Initialise. The delegate is therefore set by the
            // time the library is started.
            G_TV.CommandResult = new SonyTV.CommandResultDelegate( ONCOMMANDRESULT ) ; 
            __context__.SourceCodeLine = 225;
            // Passes the address, port, offline key and preshared key parameters to the TV object.
            G_TV.Initialise( TVADDRESS.ToSimplSharpString(), TVPORT.Value, OFFLINEKEY.ToSimplSharpString(), PRESHAREDKEY.ToSimplSharpString() ) ; 
            __context__.SourceCodeLine = 226;
            SETREGISTERED (  __context__  ) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(); }
        return __obj__;
        
        }
        
    /// <summary>
    /// Creates every signal and parameter and registers it with the base class, keyed by the
    /// numbers defined above. It then attaches the push and change handlers.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        _SplusNVRAM = new SplusNVRAM( this );
        
        TERMINATEAPPS = new DigitalInput( TERMINATEAPPS__DigitalInput__, this );
        m_DigitalInputList.Add( TERMINATEAPPS__DigitalInput__, TERMINATEAPPS );
        
        GETAPPS = new DigitalInput( GETAPPS__DigitalInput__, this );
        m_DigitalInputList.Add( GETAPPS__DigitalInput__, GETAPPS );
        
        SETAPP = new InOutArray<DigitalInput>( 50, this );
        // Array elements are stored at 1 through 50, and the join for each is the array's base
        // number plus i.
        for( uint i = 0; i < 50; i++ )
        {
            SETAPP[i+1] = new DigitalInput( SETAPP__DigitalInput__ + i, SETAPP__DigitalInput__, this );
            m_DigitalInputList.Add( SETAPP__DigitalInput__ + i, SETAPP[i+1] );
        }
        
        ISREGISTERED = new DigitalOutput( ISREGISTERED__DigitalOutput__, this );
        m_DigitalOutputList.Add( ISREGISTERED__DigitalOutput__, ISREGISTERED );
        
        REQUESTOK = new DigitalOutput( REQUESTOK__DigitalOutput__, this );
        m_DigitalOutputList.Add( REQUESTOK__DigitalOutput__, REQUESTOK );
        
        REQUESTFAILED = new DigitalOutput( REQUESTFAILED__DigitalOutput__, this );
        m_DigitalOutputList.Add( REQUESTFAILED__DigitalOutput__, REQUESTFAILED );
        
        APPCOUNT__POUND__ = new AnalogOutput( APPCOUNT__POUND____AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( APPCOUNT__POUND____AnalogSerialOutput__, APPCOUNT__POUND__ );
        
        SETCUSTOMAPPURI__DOLLAR__ = new StringInput( SETCUSTOMAPPURI__DOLLAR____AnalogSerialInput__, 200, this );
        m_StringInputList.Add( SETCUSTOMAPPURI__DOLLAR____AnalogSerialInput__, SETCUSTOMAPPURI__DOLLAR__ );
        
        REQUESTFEEDBACK__DOLLAR__ = new StringOutput( REQUESTFEEDBACK__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( REQUESTFEEDBACK__DOLLAR____AnalogSerialOutput__, REQUESTFEEDBACK__DOLLAR__ );
        
        APPTITLE__DOLLAR__ = new InOutArray<StringOutput>( 50, this );
        for( uint i = 0; i < 50; i++ )
        {
            APPTITLE__DOLLAR__[i+1] = new StringOutput( APPTITLE__DOLLAR____AnalogSerialOutput__ + i, this );
            m_StringOutputList.Add( APPTITLE__DOLLAR____AnalogSerialOutput__ + i, APPTITLE__DOLLAR__[i+1] );
        }
        
        APPICONURI__DOLLAR__ = new InOutArray<StringOutput>( 50, this );
        for( uint i = 0; i < 50; i++ )
        {
            APPICONURI__DOLLAR__[i+1] = new StringOutput( APPICONURI__DOLLAR____AnalogSerialOutput__ + i, this );
            m_StringOutputList.Add( APPICONURI__DOLLAR____AnalogSerialOutput__ + i, APPICONURI__DOLLAR__[i+1] );
        }
        
        TVPORT = new UShortParameter( TVPORT__Parameter__, this );
        m_ParameterList.Add( TVPORT__Parameter__, TVPORT );
        
        TVADDRESS = new StringParameter( TVADDRESS__Parameter__, this );
        m_ParameterList.Add( TVADDRESS__Parameter__, TVADDRESS );
        
        OFFLINEKEY = new StringParameter( OFFLINEKEY__Parameter__, this );
        m_ParameterList.Add( OFFLINEKEY__Parameter__, OFFLINEKEY );
        
        PRESHAREDKEY = new StringParameter( PRESHAREDKEY__Parameter__, this );
        m_ParameterList.Add( PRESHAREDKEY__Parameter__, PRESHAREDKEY );
        
        
        GETAPPS.OnDigitalPush.Add( new InputChangeHandlerWrapper( GETAPPS_OnPush_0, false ) );
        TERMINATEAPPS.OnDigitalPush.Add( new InputChangeHandlerWrapper( TERMINATEAPPS_OnPush_1, false ) );
        
        // Every SETAPP element gets the same handler, which tells them apart by their array index.
        for( uint i = 0; i < 50; i++ )
            SETAPP[i+1].OnDigitalPush.Add( new InputChangeHandlerWrapper( SETAPP_OnPush_2, false ) );
            
        SETCUSTOMAPPURI__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( SETCUSTOMAPPURI__DOLLAR___OnChange_3, false ) );
        
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
        
    }
    
    /// <summary>
    /// Creates the one SonyTV instance used by every handler and by FunctionMain.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        G_TV = new SonyTV();
        
        
    }
    
    public UserModuleClass_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0 ( string InstanceName, string ReferenceID, CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
    
    
        
    /// <summary>
    /// Returns 1 for a null reference and 0 otherwise, an integer in place of a bool.
    /// </summary>
    public int IsNull( object obj )
        { return (obj == null) ? 1 : 0; }
        
    private static CCriticalSection g_criticalSection = new CCriticalSection();
    
    
    /// <summary>
    /// The nonvolatile structure declares no fields, so it holds no values.
    /// </summary>
    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        
    }
    
    /// <summary>
    /// The wrappers below return the base results as 1 or 0 in place of true or false.
    /// </summary>
    public class __CEvent__ : CEvent
    {
        public __CEvent__() {}
        public void Close() { base.Close(); }
        public int Reset() { return base.Reset() ? 1 : 0; }
        public int Set() { return base.Set() ? 1 : 0; }
        public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    }
    /// <summary>
    /// Same pattern for the mutex: WaitForMutex gives 1 when the base call returns true and 0
    /// otherwise.
    /// </summary>
    public class __CMutex__ : CMutex
    {
        public __CMutex__() {}
        public void Close() { base.Close(); }
        public void ReleaseMutex() { base.ReleaseMutex(); }
        public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
    }
}
}
