/*
 * Holds two ResultGroupFilter instances, LevelFilter and NormalFilter, each created with the name
 * "root".
 */
using RevitCommon;

namespace MainUi.Detection
{
    public class ResultFilterWindowViewModel
    {
        public ResultGroupFilter LevelFilter { get; set; } = new ResultGroupFilter("root");

        public ResultGroupFilter NormalFilter { get; set; } = new ResultGroupFilter("root");
    }
}
