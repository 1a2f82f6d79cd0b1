/*
 * Creates the proxy used for field lookups: a single static method builds a FieldsServiceProxyBasv
 * from a ServiceInformation for the XlFieldsService router type, plus the value 15000.
 */
using System;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Basv;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// Field Service Proxy factory
    /// </summary>
    public static class FieldServiceProxyFactory
    {
        /// <summary>
        /// Get Fields Service Proxy
        /// </summary>
        /// <returns>An IFieldsServiceProxy</returns>
        public static IFieldsServiceProxy GetFieldsServiceProxy()
        {
            try
            {
                // Each call builds a new proxy; nothing is cached here.
                return new FieldsServiceProxyBasv(new ServiceInformation(BASRouterType.XlFieldsService, "xlfpsvc", 1, 3),
                                                  15000);
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so construction failures reach the
                // caller.
                throw;
            }
        }
    }
}
