/*
 * Base class that lazily creates the fields service proxy, which derived classes read through
 * _fieldsServiceProxy. StartService creates the proxy under _syncObject. Each failed attempt is
 * logged and uses up one of three retries.
 */
using Talrotro.OfficeTools.DataModel;
using System;
using Talrotro.FunctionBuilder.Common.Logging;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    public class FieldLookupServiceBase
    {
        [Dependency]
        public IFbLogger Logger { get; set; }

        protected void StartService()
        {
            try
            {
                if (this._fieldsServiceProxy == null)
                {
                    lock (_syncObject)
                    {
                        if (_fieldsServiceProxy == null && _startServiceRetries > 0)
                        {
                            this._fieldsServiceProxy = FieldServiceProxyFactory.GetFieldsServiceProxy();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Once this counter reaches zero, the inner check stops any further creation
                // attempt, so _fieldsServiceProxy stays null.
                _startServiceRetries = _startServiceRetries - 1;
                Logger.GetLogger(this).ErrorException("Can't start Fields Lookup service", e);
            }
        }

        protected readonly object _syncObject = new object();
        protected volatile IFieldsServiceProxy _fieldsServiceProxy = null;
        private int _startServiceRetries = 3;
    }
}
