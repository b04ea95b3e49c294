/*
 * Runs the four FastChannel calls in order from the command-line arguments: token, current order
 * status, status change, then a product price. Each result is printed as its payload when Success
 * is true, otherwise as the server's error message; any exception, including a missing or
 * non-numeric argument, prints one error line and returns exit code 1.
 */
using IntegracaoApiFastChannel;
using IntegracaoApiFastChannel.Request;
using IntegracaoApiFastChannel.Response;
using System;
using System.Linq;

namespace Exemplo
{
    //Exemplo: as quatro chamadas da IntegracaoFastChannel, com os parâmetros de Parametros.xml
    //Uso: dotnet run --project examples/Exemplo -- <orderId> <orderStatusId> <productId> <priceTableId> <listPrice> <salePrice>
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                IntegracaoFastChannel integracao = new IntegracaoFastChannel();
                int orderId = int.Parse(args[0]);

                TokenResponse token = integracao.GetToken();
                Console.WriteLine("Token: " + token.token_type + ", expira em " + token.expires_in + "s");

                EscreverStatus("Status corrente", integracao.GetOrderCurrentStatus(orderId));
                EscreverStatus("Novo status", integracao.SetOrderCurrentStatus(new OrderCurrentStatusRequest { OrderId = orderId, OrderStatusId = int.Parse(args[1]) }));

                // The prices are parsed as integers, so an argument such as 99.90 throws
                // FormatException and the run exits with 1.
                PricesResponse prices = integracao.SetProductPrice(args[2], new PricesRequest { PriceTableId = int.Parse(args[3]), ListPrice = int.Parse(args[4]), SalePrice = int.Parse(args[5]) });
                if (prices.Success)
                    Console.WriteLine("Preço: tabela " + prices.Payload.PriceTableId + ", de " + prices.Payload.LisPrice + " por " + prices.Payload.SalePrice);
                else
                    Console.WriteLine("Preço: " + prices.ResponseStatus.Message);

                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Only the ids of the possible next statuses are listed: a payload with status 1 named
        /// Novo and next statuses 2 and 5 prints "Status corrente: 1 Novo, próximos: 2, 5".
        /// </summary>
        private static void EscreverStatus(string titulo, OrderCurrentStatusResponse response)
        {
            if (response.Success)
                Console.WriteLine(titulo + ": " + response.Payload.OrderStatusId + " " + response.Payload.OrderStatusName
                    + ", próximos: " + string.Join(", ", response.Payload.PossibleNextStatuses.Select(s => s.OrderStatusId)));
            else
                Console.WriteLine(titulo + ": " + response.HttpStatusCode + " " + response.ResponseStatus.Message);
        }
    }
}
