// Xceed.Document.NET: types are added as the project calls them.
