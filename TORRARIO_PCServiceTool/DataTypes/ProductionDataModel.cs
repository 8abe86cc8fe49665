/*
 * Copies the production data record from the service controller client into read-only string
 * properties. A null record leaves every property null.
 */
using PFlog4net;
using WelvoNia.TORRARIO.ServiceControllerClient;

namespace TORRARIO_PCServiceTool.DataTypes
{
    public class ProductionDataModel
    {
        public string SerialNumber { get; }

        public string PartNumber { get; }

        public string ProductionNumber { get; }

        public string Typecode { get; }

        public string ProductionDate { get; }

        public ProductionDataModel(ProductionData prodData)
        {

            if (prodData == null)
                return;

            SerialNumber = prodData.SerialNumber;
            ProductionDate = prodData.ProductionDate;
            PartNumber = prodData.PartNumber;
            ProductionNumber = prodData.ProductionNumber;
            Typecode = prodData.Typecode;

        }
    }
}
