/*
 * MediatR command answered with an int, naming a preset code instead of a market, together with
 * exchange, workspace and an optional resolution.
 */
using MediatR;

namespace Ixvanix.Requests.Models.MultiCharts;

public class AddMultiChartItemFromPresetCommand : IRequest<int>
{
	public string ExchangeId { get; set; }
	public string PresetCode { get; set; }
	public string Resolution { get; set; }
	public string WorkspaceId { get; set; }

	/// <summary>
	/// Resolution is the last parameter and defaults to null, so callers may leave it out.
	/// </summary>
	public AddMultiChartItemFromPresetCommand(string exchangeId, 
        string presetCode, string workspaceId, string resolution = null)
	{
		ExchangeId = exchangeId;
		PresetCode = presetCode;
		WorkspaceId = workspaceId;
		Resolution = resolution;
	}
}
