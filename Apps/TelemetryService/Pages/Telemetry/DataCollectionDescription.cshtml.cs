namespace MELVENIX.Sesam.TelemetryService.Pages.Telemetry
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.RazorPages;

    /// <summary>
    /// PageModel for the DataCollectionDescription.cshtml page.
    /// This page provides information about the kind of data that will be collected.
    /// </summary>
    public class DataCollectionDescriptionModel : PageModel
    {
        /// <summary>
        /// Gets or sets the OptInPath property.
        /// This property holds the opt-in path used for navigation back to the previous page.
        /// </summary>
        [FromQuery]
        public string OptInPath { get; set; } = string.Empty;

        /// <summary>
        /// Handles the GET request and renders the page.
        /// </summary>
        /// <returns>IActionResult</returns>
        public IActionResult OnGet()
        {
            // OptInPath is bound from the query string before this runs, so the view can link back
            // to the opt-in page.
            return Page();
        }
    }
}
