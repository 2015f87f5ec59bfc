namespace Bravinex.Conferencing.Common.Model
{
}
