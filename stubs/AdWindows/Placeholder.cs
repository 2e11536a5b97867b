// AdWindows: types are added as the project calls them.
