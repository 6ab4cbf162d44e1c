/*
 * Declares a contract for code that sets up an ASP.NET Core WebApplication instance.
 */
using Microsoft.AspNetCore.Builder;

namespace MELVENIX.Sesam.Core.API.Core;

public interface IApplicationExtension
{
    void Initialize(WebApplication app);
}
