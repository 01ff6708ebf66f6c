// Replacement for the RIA Services preview's server side (System.Web.Ria.Data).
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace System.Web.Ria.Data;

/// <summary>
/// This class is empty here. In RIA Services the DomainService itself processes query and submit
/// requests; here the endpoint below does that by invoking public methods by name.
/// </summary>
public abstract class DomainService
{
}

public static class DomainServiceEndpoints
{
    // GET runs a query; POST runs an operation such as InsertCategory on the posted entity.
    public static void MapDomainService<T>(this IEndpointRouteBuilder endpoints) where T : DomainService
    {
        endpoints.Map("DataService.axd/" + typeof(T).FullName.Replace('.', '-') + "/{operation}", async (HttpContext http, string operation) =>
        {
            MethodInfo method = typeof(T).GetMethod(operation);
            T service = ActivatorUtilities.CreateInstance<T>(http.RequestServices);
            object result;
            if (HttpMethods.IsGet(http.Request.Method))
            {
                MethodInfo toArray = typeof(Enumerable).GetMethod("ToArray").MakeGenericMethod(method.ReturnType.GetGenericArguments());
                result = toArray.Invoke(null, new[] { method.Invoke(service, null) });
            }
            else
            {
                string body = await new StreamReader(http.Request.Body).ReadToEndAsync();
                result = new DataContractSerializer(method.GetParameters()[0].ParameterType).ReadObject(XmlReader.Create(new StringReader(body)));
                method.Invoke(service, new[] { result });
            }
            var answer = new MemoryStream();
            new DataContractSerializer(result.GetType()).WriteObject(answer, result);
            return Results.Bytes(answer.ToArray(), "application/xml");
        });
    }
}
