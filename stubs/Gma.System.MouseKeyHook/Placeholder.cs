// Gma.System.MouseKeyHook: types are added as the project calls them.
