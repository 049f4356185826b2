using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using RemoteDataGateway.ServiceReference;
using KactusDiscovery;

namespace RemoteDataGateway.ServiceReference
{
    #region Contratos - Define funciones publicas exportables

    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmRaumcWCF", SessionMode = SessionMode.Required)]
    public interface IKNmRaumcWCF
    {
        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors
                            , out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut
                            , int Options, string CommandText, ref object[] Params
                            , ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType
                            , ref object OwnerData);

        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AS_Execute", ReplyAction = "http://kactus/IKNmRaumcWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params
                      , ref object OwnerData);

        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmRaumcWCF/ProgramLoginResponse")]
        int ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out string pStError);


        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/Generic", ReplyAction = "http://kactus/IKNmRaumcWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(Object[] pDataIN, out Object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmRaumcWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmRaumcWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmRaumcWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(Object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object[] pDataOUT);

        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmRaumcWCF/GenerarRMTResponse")]
        Int32 GenerarRMT(Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmRaumcWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmRaumcWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmRaumcWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out string pStError);
    }
    #endregion
}

namespace RemoteDataGateway
{
    #region Expone como objeto activo COM las funciones del contrato
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("C8A2D59A-ED30-4A48-B6F3-EBCB52EE3599")]
    public interface IRemoteDataClient
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        Int32 GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);		
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmRaumcBD.KNmRaumc"), Guid("A20DF375-5E85-4189-9734-71448D5C2759")]
    public class RemoteDataClient : IRemoteDataClient, Midas.IAppServer, IDisposable
    {
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public RemoteDataClient()
        {
        }

        IKNmRaumcWCF com = null;
        Object g_data_in, g_data_out;
        string g_Txterror;
        string g_servidor;
        string g_puerto;

        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);

        }

        #region Llamadas al servidor de aplicaciones
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] oparams;

            if (Params is object[])
            {
                oparams = (object[])Params;
            }
            else
            {
                oparams = new object[1];
                oparams[0] = Params;
            }

            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] oData;
            if (!(Data is DBNull))
            {
                oData = (object[])Data;
            }
            else
            {
                oData = new object[1];
                oData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {

                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {

                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {

                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {

                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {

                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {

                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Funciones
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in; 
                object[] pDataOUT;
                var result = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 1;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
           
        }

     
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] data;
            if (pDataIN is DBNull)
            {
                data = new object[1];
                data[0] = "";
            }
            else
            {
                data = (object[])pDataIN;
            }

            try
            {
                object[] result;
                var toReturn = com.Generic(data, out result);
                pDataOUT = result;
                return toReturn;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + Message);
                
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
           
        }

        public System.DateTime BuscarFechaServidor()
        {
          
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
           
        }

       
        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
           
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

        
            try
            {
                object[] result;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out result);
                pDataOUT = result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
           
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
       
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUTin;
                var result = com.EjecutarSQL((object[])pDataIN, out pDataOUTin, out pStError);
                pDataOUT = pDataOUTin;
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pDataOUTin;
                var result = com.EjecutarSQL((object[])pDataIN, out pDataOUTin, out pStError);
                pDataOUT = pDataOUTin;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataOUTin;
                var result = com.EjecutarSQL((object[])pDataIN, out pDataOUTin, out pStError);
                pDataOUT = pDataOUTin;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region Otras Funciones de Soporte

        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            if (com != null)
                ((IClientChannel)com).Abort();

            com = new ServiceWrapper<IKNmRaumcWCF>(servidor, puerto).Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
 
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

        #endregion
    }
    #endregion
}
