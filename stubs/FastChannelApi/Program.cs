// Substituto (stand-in) da API FastChannel: emite tokens e atende o status corrente dos pedidos e os preços dos produtos,
// com o estado em memória. Client id, client secret e subscription key estão em appsettings.json.
using IntegracaoApiFastChannel.Entity;
using IntegracaoApiFastChannel.Request;
using IntegracaoApiFastChannel.Response;
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var config = app.Configuration.GetSection("FastChannel");

var tokens = new ConcurrentDictionary<string, DateTime>();
var prices = new ConcurrentDictionary<(string, int), PayloadPrice>();
var orders = new ConcurrentDictionary<int, PayloadCurrentStatus>();
int orderStatusHistoryId = 0;

//Catálogo de status: cada um diz de quais status pode vir (PreviousStatusIds)
var statuses = new List<PossibleNextStatus>
{
    new() { OrderStatusId = 1, OrderStatusName = "Novo", OrderStatusDescription = "Pedido recebido", PreviousStatusIds = "" },
    new() { OrderStatusId = 2, OrderStatusName = "Aprovado", OrderStatusDescription = "Pagamento aprovado", PreviousStatusIds = "1" },
    new() { OrderStatusId = 3, OrderStatusName = "Enviado", OrderStatusDescription = "Pedido enviado", PreviousStatusIds = "2" },
    new() { OrderStatusId = 4, OrderStatusName = "Entregue", OrderStatusDescription = "Pedido entregue", PreviousStatusIds = "3" },
    new() { OrderStatusId = 5, OrderStatusName = "Cancelado", OrderStatusDescription = "Pedido cancelado", PreviousStatusIds = "1,2" }
};

PayloadCurrentStatus NewStatus(int orderId, PossibleNextStatus status) => new()
{
    OrderId = orderId,
    OrderStatusId = status.OrderStatusId,
    OrderStatusHistoryId = Interlocked.Increment(ref orderStatusHistoryId),
    CreatedAt = DateTime.UtcNow,
    OrderStatusName = status.OrderStatusName,
    OrderStatusDescription = status.OrderStatusDescription,
    PreviousOrderStatusIds = status.PreviousStatusIds,
    PossibleNextStatuses = statuses.Where(s => s.PreviousStatusIds.Split(',').Contains(status.OrderStatusId.ToString())).ToList()
};

orders[1001] = NewStatus(1001, statuses[0]);
orders[1002] = NewStatus(1002, statuses[1]);
orders[1003] = NewStatus(1003, statuses[2]);

IResult Erro(int httpStatusCode, string message) => Results.Json(new OrderCurrentStatusResponseErro
{
    Success = false,
    HttpStatusCode = httpStatusCode,
    ResponseStatus = new ResponseStatus { ErrorCode = ((HttpStatusCode)httpStatusCode).ToString(), Message = message }
}, statusCode: httpStatusCode);

IResult CurrentStatus(PayloadCurrentStatus status) => Results.Json(new OrderCurrentStatusResponse
{
    Success = true,
    HttpStatusCode = 200,
    RequestParams = new RequestParams { OrderId = status.OrderId },
    Payload = status
});

bool Autorizado(HttpRequest request)
{
    string authorization = request.Headers.Authorization.ToString();
    return authorization.StartsWith("Bearer ") && tokens.TryGetValue(authorization.Substring(7), out DateTime expiresAt)
        && expiresAt > DateTime.UtcNow && request.Headers["subscription-key"] == config["SubscriptionKey"];
}

app.MapPost("/token", async (HttpRequest request) =>
{
    IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    if (form["grant_type"] != "client_credentials" || form["client_id"] != config["ClientId"] || form["client_secret"] != config["ClientSecret"])
        return Erro(400, "grant_type, client_id ou client_secret inválido");

    string accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    int expiresIn = config.GetValue<int>("ExpiresIn");
    tokens[accessToken] = DateTime.UtcNow.AddSeconds(expiresIn);
    return Results.Json(new TokenResponse { token_type = "Bearer", expires_in = expiresIn, ext_expires_in = expiresIn, access_token = accessToken });
});

//Pedidos e preços exigem um token emitido e ainda válido e a subscription-key
var api = app.MapGroup("").AddEndpointFilter(async (context, next) =>
    Autorizado(context.HttpContext.Request) ? await next(context) : Erro(401, "Token ou subscription-key inválido"));

api.MapGet("/orders/{orderId:int}/current-status", (int orderId) =>
    orders.TryGetValue(orderId, out PayloadCurrentStatus status) ? CurrentStatus(status) : Erro(404, $"Pedido {orderId} não encontrado"));

api.MapPut("/orders/{orderId:int}/current-status", (int orderId, OrderCurrentStatusRequest statusRequest) =>
{
    if (!orders.TryGetValue(orderId, out PayloadCurrentStatus status))
        return Erro(404, $"Pedido {orderId} não encontrado");

    PossibleNextStatus next = status.PossibleNextStatuses.FirstOrDefault(s => s.OrderStatusId == statusRequest.OrderStatusId);
    if (next == null)
        return Erro(400, $"O status {statusRequest.OrderStatusId} não pode seguir o status {status.OrderStatusId}");

    return CurrentStatus(orders[orderId] = NewStatus(orderId, next));
});

api.MapPut("/prices/{productId}", (string productId, PricesRequest pricesRequest) =>
{
    PayloadPrice price = prices[(productId, pricesRequest.PriceTableId)] = new PayloadPrice
    {
        Id = productId,
        PriceTableId = pricesRequest.PriceTableId,
        LisPrice = pricesRequest.ListPrice,
        SalePrice = pricesRequest.SalePrice
    };

    return Results.Json(new PricesResponse
    {
        HttpStatusCode = 200,
        Success = true,
        RequestParams = new RequestParamsPrice { ProductId = productId, PriceTableId = price.PriceTableId, ListPrice = price.LisPrice, SalePrice = price.SalePrice },
        Payload = price
    });
});

app.Run();
