using Solrotix.Canvas.Base.Example.Components;

var builder = WebApplication.CreateBuilder(args);
// The background snapshot and ExtractBitmap come back from the browser as PNG data URLs, larger
// than SignalR's default 32 KB message.
builder.Services.AddRazorComponents().AddInteractiveServerComponents()
    .AddHubOptions(options => options.MaximumReceiveMessageSize = 32 * 1024 * 1024);

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
