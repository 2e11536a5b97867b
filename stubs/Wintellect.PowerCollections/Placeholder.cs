// Wintellect.PowerCollections: types are added as the project calls them.
