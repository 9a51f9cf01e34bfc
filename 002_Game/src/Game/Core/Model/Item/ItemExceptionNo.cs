/*
 * Item error codes: 1 and 2 for a missing hardpoint or material, then 16 through 23 for type,
 * config, controller, builder and internal failures.
 */
namespace Game.Core.Model.Item
{
    public static class ItemExceptionNo
    {
        public const int HP_NOT_FOUND = 1;
        public const int MATERIAL_NOT_FOUND = 2;
        public const int UNKNOWN_ITEM_TYPE = 16;
        public const int CONFIG_NOT_ATTACHED = 17;
        public const int CTRL_INITIATE_FAILED = 18;
        public const int BUILDER_ASYNC_OP_TIMEOUT = 19;
        public const int BUILDER_ASYNC_OP_ERROR = 20;
        public const int INTERNAL_ASSET_ERROR = 21;
        public const int INTERNAL_BUILDING_ERROR = 22;
        public const int INTERNAL_UNHANDLED_ERROR = 23;
    }
}
