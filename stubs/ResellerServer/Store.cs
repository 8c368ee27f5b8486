// Stand-in for the vendor's back-end (reseller.example), not the real server: the app's requests and the operator's (merchant's) requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ResellerServer
{
    class Order
    {
        public string Id;
        public JsonObject Model;
        public int Status;
        public int ConfirmationValue;
        public string ConfirmationMessage = "";
        public bool IsOnTheWay;
        public DateTime TransferDate;
        public DateTime CreationDate = DateTime.Now;

        public JsonObject StatusData() => new JsonObject
        {
            ["Id"] = Id, ["Status"] = Status, ["ConfirmationValue"] = ConfirmationValue, ["ConfirmationMessage"] = ConfirmationMessage,
            ["IsOnTheWay"] = IsOnTheWay, ["TransferDate"] = TransferDate, ["CreationDate"] = CreationDate
        };
    }

    class Store
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] WinTypes = { "Discount", "Product", "DeliveryCost" };
        readonly string dataFile;
        readonly object sync = new object();
        readonly List<Order> orders = new List<Order>();
        readonly List<JsonObject> reservations = new List<JsonObject>();
        readonly Dictionary<string, JsonObject> wins = new Dictionary<string, JsonObject>();
        int nextOrderId = 1001;

        public Store(string dataFile)
        {
            this.dataFile = dataFile;
        }

        JsonNode Data => JsonNode.Parse(File.ReadAllText(dataFile));

        bool Accepts(string number, string pin)
        {
            var data = Data;
            return number == S(data, "contractNumber") && pin == S(data, "contractPIN");
        }

        static string S(JsonNode node, string key) => node?[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;

        static string Q(HttpContext c, string key) => c.Request.Query.TryGetValue(key, out var v) ? v.ToString() : null;

        static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(Options), "application/json; charset=utf-8");

        static async Task<JsonObject> Body(HttpContext c)
        {
            try
            {
                var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
                return JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true }) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/app", (HttpContext c) =>
            {
                if (!Accepts(Q(c, "contractNumber"), Q(c, "contractPIN")))
                    return Results.StatusCode(403);
                var result = Data["app"].DeepClone();
                lock (sync)
                    if (wins.TryGetValue(Q(c, "deviceId") ?? "", out var win))
                        result["winEntry"] = win.DeepClone();
                return Json(result);
            });

            app.MapGet("/streets", (HttpContext c) =>
            {
                if (!Accepts(Q(c, "contractNumber"), Q(c, "contractPIN")))
                    return Results.StatusCode(403);
                return Json(new JsonObject { ["results"] = Data["streets"]?.DeepClone() ?? new JsonArray() });
            });

            app.MapPost("/pushorder", async (HttpContext c) =>
            {
                var model = await Body(c);
                if (model == null || !Accepts(S(model, "ContractNumber"), S(model, "ContractPIN")))
                    return Json(new JsonObject { ["success"] = false });
                var order = new Order { Model = model };
                lock (sync)
                {
                    order.Id = (nextOrderId++).ToString();
                    orders.Add(order);
                }
                var method = S(model, "PaymentMethod");
                var online = !string.IsNullOrWhiteSpace(method) && (method.IndexOf("eps", StringComparison.OrdinalIgnoreCase) >= 0 || method.IndexOf("paypal", StringComparison.OrdinalIgnoreCase) >= 0);
                return Json(new JsonObject
                {
                    ["success"] = true, ["orderId"] = order.Id, ["transactionUrl"] = online ? $"http://{c.Request.Host}/pay/{order.Id}" : null,
                    ["confirmationValue"] = order.ConfirmationValue
                });
            });

            app.MapGet("/pay/{orderId}", (string orderId) =>
            {
                Order order;
                lock (sync)
                    order = orders.FirstOrDefault(x => x.Id == orderId);
                if (order == null)
                    return Results.NotFound();
                var total = order.Model["GrandTotal"]?.ToString() ?? "0";
                return Results.Content($"<html><body><h1>Zahlung</h1><p>Bestellung {order.Id}: EUR {total} per {S(order.Model, "PaymentMethod")}</p></body></html>", "text/html; charset=utf-8");
            });

            app.MapGet("/orderstatus", (HttpContext c) =>
            {
                var accepted = Accepts(Q(c, "contractNumber"), Q(c, "contractPIN"));
                lock (sync)
                {
                    var order = accepted ? orders.FirstOrDefault(x => x.Id == Q(c, "orderId")) : null;
                    var message = !accepted ? "Vertragsnummer oder PIN falsch" : order == null ? "Bestellung nicht gefunden" : "";
                    return Json(new JsonObject { ["result"] = new JsonObject { ["Success"] = order != null, ["Data"] = order?.StatusData(), ["Message"] = message } });
                }
            });

            app.MapPost("/createreservation", async (HttpContext c) =>
            {
                var model = await Body(c);
                var ok = model != null && Accepts(S(model, "ContractNumber"), S(model, "ContractPIN"));
                if (ok)
                    lock (sync)
                        reservations.Add(model);
                return Json(new JsonObject { ["success"] = ok });
            });

            app.MapGet("/getspinwin/{contractNumber}", (HttpContext c, string contractNumber) =>
            {
                if (contractNumber != S(Data, "contractNumber"))
                    return Json(new JsonObject { ["success"] = false });
                lock (sync)
                {
                    wins.TryGetValue(Q(c, "deviceId") ?? "", out var win);
                    return Json(new JsonObject { ["success"] = true, ["win"] = win?.DeepClone() });
                }
            });

            app.MapGet("/operator/orders", () =>
            {
                lock (sync)
                    return Json(new JsonArray(orders.Select(o => { var s = o.StatusData(); s["Order"] = o.Model.DeepClone(); return (JsonNode)s; }).ToArray()));
            });

            app.MapGet("/operator/reservations", () =>
            {
                lock (sync)
                    return Json(new JsonArray(reservations.Select(r => r.DeepClone()).ToArray()));
            });

            app.MapPost("/operator/orders/{orderId}/status", (HttpContext c, string orderId) =>
            {
                lock (sync)
                {
                    var order = orders.FirstOrDefault(x => x.Id == orderId);
                    if (order == null)
                        return Results.NotFound();
                    if (int.TryParse(Q(c, "status"), out var status))
                    {
                        if ((order.Status == 0 || order.Status == 9) && status != 0 && status != 9)
                            order.TransferDate = DateTime.Now;
                        order.Status = status;
                    }
                    if (int.TryParse(Q(c, "minutes"), out var minutes))
                        order.ConfirmationValue = minutes;
                    if (Q(c, "message") != null)
                        order.ConfirmationMessage = Q(c, "message");
                    if (bool.TryParse(Q(c, "onTheWay"), out var onTheWay))
                        order.IsOnTheWay = onTheWay;
                    return Json(order.StatusData());
                }
            });

            app.MapPost("/operator/spinwin", (HttpContext c) =>
            {
                var deviceId = Q(c, "deviceId");
                var type = Q(c, "type") ?? "Discount";
                if (string.IsNullOrWhiteSpace(deviceId) || !WinTypes.Contains(type))
                    return Results.BadRequest("deviceId and type=Discount|Product|DeliveryCost needed");
                var entry = new JsonObject
                {
                    ["ValidThru"] = DateTime.Now.AddDays(int.TryParse(Q(c, "validDays"), out var days) ? days : 1),
                    ["SpinWin"] = new JsonObject { ["Win"] = Q(c, "win") != "false", ["WinType"] = type, ["Name"] = Q(c, "name") ?? "", ["WinProductName"] = Q(c, "product") ?? "" }
                };
                lock (sync)
                    wins[deviceId] = entry;
                return Json(entry);
            });
        }
    }
}
