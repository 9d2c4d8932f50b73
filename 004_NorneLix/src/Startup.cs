/*
 * Registers response compression and MVC controllers. The pipeline adds the developer exception
 * page only in Development, compresses responses, routes requests and maps attribute-routed
 * controllers such as BridgeController.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NorneLix
{
   public class Startup
   {
      public void ConfigureServices(IServiceCollection services)
      {
         services.AddResponseCompression();
         services.AddControllers();
      }

      public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
      {
         if (env.IsDevelopment())
         {
            app.UseDeveloperExceptionPage();
         }

         // Placed before routing and endpoints so that controller responses, including relayed
         // streams, pass through compression.
         app.UseResponseCompression();
         app.UseRouting();
         app.UseEndpoints(endpoints =>
         {
            endpoints.MapControllers();
         });
      }
   }
}
